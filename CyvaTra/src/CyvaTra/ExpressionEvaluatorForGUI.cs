namespace CyvaTra
{
    /// <summary>
    /// The session's expression evaluator in the desktop program: the library's evaluator, plus
    /// the Excel-object callback registered with ModelRisk_StandAlone.dll on construction
    /// (ExpressionEvaluator_API_helpers), held here so it stays alive for the session.
    /// </summary>
    public class ExpressionEvaluatorForGUI : ExpressionEvaluator
    {
        public ExpressionEvaluator_API_helpers m_API_helpers = new ExpressionEvaluator_API_helpers();
    }
}
