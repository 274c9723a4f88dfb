/*
 * Seven spreadsheet functions that do not compute a result but turn their argument values into the
 * text of a call, such as "LantarioTimeGARCH(...)". Each class fixes its argument slots once in
 * its constructor, and the engine reads them through Parameters before it calls Evaluate. Evaluate
 * converts the leading numeric arguments with Utils.coerce_to_double and writes each with
 * Utils.dbl_to_str_no_lastzeros followed by Utils.list_delimiter. It then appends whichever
 * optional flag, number or array text the class takes and closes the parenthesis. The first
 * argument that fails conversion stops the build, and the function returns an error string instead
 * of call text.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
	/// <summary>
	/// Takes n, lambda and t plus an optional flag and returns the text
	/// "LantarioTimeDeath(n,lambda,t,flag)". The registered name carries an "Object" suffix that
	/// the emitted prefix lacks.
	/// </summary>
	public class LantarioTimeDeathObject: ICustomFunction
	{
		/// <summary>
		/// The engine registers and looks up the function by this name, and GetName returns it
		/// unchanged for every culture.
		/// </summary>
		private string functionName = "LantarioTimeDeathObject";

		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		/// <summary>
		/// Built once in the constructor and never replaced, so its length and order decide which
		/// index Evaluate reads as which argument.
		/// </summary>
		private readonly ParameterInfo[] functionParameters;

		/// <summary>
		/// Evaluate indexes this table with its loop counter, so entry i must describe argument i;
		/// a bad lambda, for example, yields "Error: lambda is not valid".
		/// </summary>
		private static string[] names = new string[]{"n", "lambda", "t"};

		public string Name
		{
			get{
				return this.functionName;
			}
		}

		ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters
		{
			get{
				return this.functionParameters;
			}
		}

		/// <summary>
		/// Value makes the result a single cell value, which is either the assembled string or an
		/// error message.
		/// </summary>
		ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType
		{
			get{
				return ParameterType.Value;
			}
		}

		/// <summary>
		/// False lets the engine keep the last result until an argument changes, which holds
		/// because Evaluate reads nothing but its arguments.
		/// </summary>
		bool DevExpress.Spreadsheet.Functions.IFunction.Volatile
		{
			get{
				return false;
			}
		}

		public LantarioTimeDeathObject()
			: base()
		{
			// Three required slots and one optional slot. Evaluate reads parameters[0] through [2]
			// without checking Count, so those three must stay Required.
			ParameterInfo[] parameterInfoArray = new ParameterInfo[4];
			ParameterInfo parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			// With this set to false, an empty cell reaches coerce_to_double or
			// Utils.param_is_missing as empty rather than as zero, on every slot.
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[0] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[1] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[2] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[3] = parameterInfo;
			this.functionParameters = parameterInfoArray;
		}

		/// <summary>
		/// Builds the text left to right and puts a delimiter after each required value. With only
		/// three arguments the result therefore keeps that trailing delimiter, as in
		/// "LantarioTimeDeath(5,0.2,10,)".
		/// </summary>
		ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			string str = "LantarioTimeDeath(";
			string str1 = "";
			double num = 0;
			for (int i = 0; i < 3; i++)
				{
					// Returns at the first argument that will not convert, so a later bad argument
					// is reported only after this one is corrected.
					if (!Utils.coerce_to_double(parameters[i], ref num))
					{
						return "Error: " + names[i] + " is not valid";
					}
					// str1 is passed by ref and overwritten on every pass, so it holds only the
					// current value's text.
					Utils.dbl_to_str_no_lastzeros(ref str1, num, 15);
					// Example with "," as the delimiter: n=5, lambda=0.2, t=10 gives
					// "LantarioTimeDeath(5,0.2,10," at this point.
					str = str + str1 + Utils.list_delimiter;
				}
			// With a fourth entry that is empty, str1 stays "" and the text ends on the delimiter,
			// exactly as in the three-argument form.
			if (parameters.Count > 3)
				{
					bool flag = false;
					str1 = "";
					if (!Utils.param_is_missing(parameters[3]))
					{
						flag = false;
						// A value that GetDefaultArgBool cannot read as a boolean returns the
						// Log10 error. Whatever form the flag arrives in, the text always shows
						// the literal TRUE or FALSE.
						if (!Utils.GetDefaultArgBool(parameters[3], ref flag))
						{
							return "Error: Log10 must be TRUE or FALSE (1 or 0)";
						}
						str1 = (flag ? "TRUE" : "FALSE");
					}
					str = str + str1;
				}
			// Every path that does not return an error closes the call here.
			return str +")";
		}

		string DevExpress.Spreadsheet.Functions.IFunction.GetName(global::System.Globalization.CultureInfo culture)
		{
			return this.functionName;
		}
	}
	/// <summary>
	/// Takes seven required numbers, an optional logreturn flag and an optional LastValue, and
	/// returns them as "LantarioTimeEGARCH(...)" text.
	/// </summary>
	public class LantarioTimeEGARCHObject : ICustomFunction
	{
		private string functionName = "LantarioTimeEGARCHObject";

		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		private readonly ParameterInfo[] functionParameters;

		/// <summary>
		/// Entries 3 and 4 are both "A", so a bad fourth or a bad fifth argument produces the same
		/// message.
		/// </summary>
		private static string[] names = new string[]{"mu", "omega", "Theta", "A", "A", "sigma[0]", "z[0]"};

		public string Name
		{
			get{
				return this.functionName;
			}
		}

		ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters
		{
			get{
				return this.functionParameters;
			}
		}

		ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType
		{
			get{
				return ParameterType.Value;
			}
		}

		bool DevExpress.Spreadsheet.Functions.IFunction.Volatile
		{
			get{
				return false;
			}
		}

		public LantarioTimeEGARCHObject()
			: base()
		{
			// Seven Required slots for the numbers, then two Optional slots: index 7 for the flag
			// and index 8 for LastValue.
			ParameterInfo[] parameterInfoArray = new ParameterInfo[9];
			ParameterInfo parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[0] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[1] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[2] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[3] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[4] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[5] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[6] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[7] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[8] = parameterInfo;
			this.functionParameters = parameterInfoArray;
		}

		ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			string str = "LantarioTimeEGARCH(";
			string str1 = "";
			double num = 0;
			// Reads indices 0 to 6 without a Count check, which relies on the first seven slots
			// being Required.
			for (int i = 0; i < 7; i++)
			{
				if (!Utils.coerce_to_double(parameters[i], ref num))
				{
					return "Error: " + names[i] + " is not valid";
				}
				Utils.dbl_to_str_no_lastzeros(ref str1, num, 15);
				str = str + str1 + Utils.list_delimiter;
			}
			// Even an empty flag slot changes nothing in the text; the trailing delimiter from the
			// loop stays in place so that LastValue can follow.
			if (parameters.Count> 7)
			{
				bool flag = false;
				str1 = "";
				if (!Utils.param_is_missing(parameters[7]))
				{
					flag = false;
					if (!Utils.GetDefaultArgBool(parameters[7], ref flag))
					{
						return "Error: logreturn must be TRUE or FALSE (1 or 0)";
					}
					str1 = (flag ? "TRUE" : "FALSE");
				}
				str = str + str1;
				// Tracing an empty flag with LastValue 100 gives "...,z0" + "," + "" + "," +
				// "100", that is "...,z0,,100)"; the empty position keeps LastValue in its place.
				if (parameters.Count > 8)
				{
					if (!Utils.param_is_missing(parameters[8]))
					{
						// The delimiter goes in only when LastValue is present, so without it the
						// text ends right after the flag, as in "...,TRUE)".
						str = str + Utils.list_delimiter;
						num = 0;
						// num is reset before the call, so a failed conversion cannot leave the
						// seventh value behind in num.
						if (!Utils.coerce_to_double(parameters[8], ref num))
						{
							return "Error: LastValue is not valid";
						}
						Utils.dbl_to_str_no_lastzeros(ref str1, num, 15);
						str = str + str1;
					}
				}
			}
			// The parenthesis is appended on every successful path.
			return str+ ")";
		}

		string DevExpress.Spreadsheet.Functions.IFunction.GetName(global::System.Globalization.CultureInfo culture)
		{
			return this.functionName;
		}
	}

	/// <summary>
	/// Takes six required numbers, then an optional logreturn flag and an optional LastValue, and
	/// assembles them the same way as the EGARCH variant with every index one lower.
	/// </summary>
	public class LantarioTimeGARCHObject: ICustomFunction
	{
		private string functionName = "LantarioTimeGARCHObject";

		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		private readonly ParameterInfo[] functionParameters;

		/// <summary>
		/// The loop counter indexes these names, so their order must match the first six argument
		/// slots.
		/// </summary>
		private static string[] names = new string[]{"mu", "omega", "A", "B", "Sigma[0]", "R[0]"};

		public string Name
		{
			get{
				return this.functionName;
			}
		}

		ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters
		{
			get{
				return this.functionParameters;
			}
		}

		ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType
		{
			get{
				return ParameterType.Value;
			}
		}

		bool DevExpress.Spreadsheet.Functions.IFunction.Volatile
		{
			get{
				return false;
			}
		}

		public LantarioTimeGARCHObject()
			: base()
		{
			// Six Required slots, then Optional slots at index 6 for the flag and index 7 for
			// LastValue.
			ParameterInfo[] parameterInfoArray = new ParameterInfo[8];
			ParameterInfo parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[0] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[1] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[2] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[3] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[4] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[5] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[6] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[7] = parameterInfo;
			this.functionParameters = parameterInfoArray;
		}

		ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			string str = "LantarioTimeGARCH(";
			string str1 = "";
			double num = 0;
			// Writes mu through R[0] with a delimiter after each. With 1,2,3,4,5,6 and "," as the
			// delimiter this gives "LantarioTimeGARCH(1,2,3,4,5,6,".
			for (int i = 0; i < 6; i++)
			{
				if (!Utils.coerce_to_double(parameters[i], ref num))
				{
					return "Error: " + names[i] + " is not valid";
				}
				Utils.dbl_to_str_no_lastzeros(ref str1, num, 15);
				str = str + str1 + Utils.list_delimiter;
			}
			// Without a seventh entry the text closes straight after the loop's trailing
			// delimiter.
			if (parameters.Count > 6)
			{
				bool flag = false;
				str1 = "";
				if (!Utils.param_is_missing(parameters[6]))
				{
					flag = false;
					if (!Utils.GetDefaultArgBool(parameters[6], ref flag))
					{
						return "Error: logreturn must be TRUE or FALSE (1 or 0)";
					}
					str1 = (flag ? "TRUE" : "FALSE");
				}
				str = str + str1;
				// LastValue is read only when the list has an eighth entry and that entry is not
				// empty.
				if (parameters.Count > 7)
				{
					if (!Utils.param_is_missing(parameters[7]))
					{
						// With the flag empty and LastValue present this makes ",," so the slots
						// keep their positions, as in "...,6,,100)".
						str = str + Utils.list_delimiter;
						num = 0;
						if (!Utils.coerce_to_double(parameters[7], ref num))
						{
							return "Error: LastValue is not valid";
						}
						Utils.dbl_to_str_no_lastzeros(ref str1, num, 15);
						str = str + str1;
					}
				}
			}
			// Closes the call on every path that does not return an error.
			return str+")";
		}

		string DevExpress.Spreadsheet.Functions.IFunction.GetName(global::System.Globalization.CultureInfo culture)
		{
			return this.functionName;
		}
	}

	/// <summary>
	/// Takes six required numbers (mu, sigma, muj, sigmaj, Pjump, PjumpUp), then an optional
	/// logreturn flag and an optional LastValue, and returns "LantarioTimeGBMAJ(...)" text.
	/// </summary>
	public class LantarioTimeGBMAJObject: ICustomFunction
	{
		private string functionName = "LantarioTimeGBMAJObject";

		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		private readonly ParameterInfo[] functionParameters;

		/// <summary>
		/// Entry i names argument i in the error returned by the conversion loop.
		/// </summary>
		private static string[] names = new string[]{"mu", "sigma", "muj", "sigmaj", "Pjump", "PjumpUp"};

		public string Name
		{
			get{
				return this.functionName;
			}
		}

		ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters
		{
			get{
				return this.functionParameters;
			}
		}

		ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType
		{
			get{
				return ParameterType.Value;
			}
		}

		bool DevExpress.Spreadsheet.Functions.IFunction.Volatile
		{
			get{
				return false;
			}
		}

		public LantarioTimeGBMAJObject()
			: base()
		{
			// Six Required slots, then Optional slots at index 6 for the flag and index 7 for
			// LastValue.
			ParameterInfo[] parameterInfoArray = new ParameterInfo[8];
			ParameterInfo parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[0] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[1] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[2] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[3] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[4] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[5] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[6] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[7] = parameterInfo;
			this.functionParameters = parameterInfoArray;
		}

		ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			string str = "LantarioTimeGBMAJ(";
			string str1 = "";
			double num = 0;
			// Reads indices 0 to 5 directly, which depends on those slots being Required.
			for (int i = 0; i < 6; i++)
			{
				if (!Utils.coerce_to_double(parameters[i], ref num))
				{
					return "Error: " + names[i] + " is not valid";
				}
				Utils.dbl_to_str_no_lastzeros(ref str1, num, 15);
				str = str + str1 + Utils.list_delimiter;
			}
			// A flag slot that is present but empty adds nothing, so the text keeps the loop's
			// trailing delimiter.
			if (parameters.Count> 6)
			{
				bool flag = false;
				str1 = "";
				if (!Utils.param_is_missing(parameters[6]))
				{
					flag = false;
					if (!Utils.GetDefaultArgBool(parameters[6], ref flag))
					{
						return "Error: logreturn must be TRUE or FALSE (1 or 0)";
					}
					str1 = (flag ? "TRUE" : "FALSE");
				}
				str = str + str1;
				if (parameters.Count> 7)
				{
					// A missing LastValue adds neither a delimiter nor a value, so the text stays
					// as it was after the flag.
					if (!Utils.param_is_missing(parameters[7]))
					{
						str = str + Utils.list_delimiter;
						num = 0;
						if (!Utils.coerce_to_double(parameters[7], ref num))
						{
							return "Error: LastValue is not valid";
						}
						Utils.dbl_to_str_no_lastzeros(ref str1, num, 15);
						str = str + str1;
					}
				}
			}
			// The closing parenthesis is appended on every successful path.
			return str+")";
		}

		string DevExpress.Spreadsheet.Functions.IFunction.GetName(global::System.Globalization.CultureInfo culture)
		{
			return this.functionName;
		}
	}

	/// <summary>
	/// Takes seven required numbers and a final LastValue and returns "LantarioTimeGBMAJVR(...)"
	/// text. It has no boolean flag.
	/// </summary>
	public class LantarioTimeGBMAJVRObject: ICustomFunction
	{
		private string functionName = "LantarioTimeGBMAJVRObject";

		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		private readonly ParameterInfo[] functionParameters;

		/// <summary>
		/// Seven names for the seven converted arguments; the eighth slot reports its own LastValue
		/// message.
		/// </summary>
		private static string[] names = new string[]{"mubar", "sigma", "nu", "muj", "sigmaj", "Pjump", "PjumpUp"};

		public string Name
		{
			get{
				return this.functionName;
			}
		}

		ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters
		{
			get{
				return this.functionParameters;
			}
		}

		ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType
		{
			get{
				return ParameterType.Value;
			}
		}

		bool DevExpress.Spreadsheet.Functions.IFunction.Volatile
		{
			get{
				return false;
			}
		}

		public LantarioTimeGBMAJVRObject()
			: base()
		{
			// All eight slots are declared Required. Evaluate still checks Count and
			// param_is_missing for the eighth, so an empty LastValue cell just leaves its position
			// blank.
			ParameterInfo[] parameterInfoArray = new ParameterInfo[8];
			ParameterInfo parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[0] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[1] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[2] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[3] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[4] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[5] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[6] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[7] = parameterInfo;
			this.functionParameters = parameterInfoArray;
		}

		ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			string str = "LantarioTimeGBMAJVR(";
			string str1 = "";
			double num = 0;
			// Converts and writes the seven numbers, each followed by the delimiter.
			for (int i = 0; i < 7; i++)
			{
				if (!Utils.coerce_to_double(parameters[i], ref num))
				{
					return "Error: " + names[i] + " is not valid";
				}
				Utils.dbl_to_str_no_lastzeros(ref str1, num, 15);
				str = str + str1 + Utils.list_delimiter;
			}
			// With an eighth entry that is empty, str1 is cleared but not appended, and the text
			// ends on the delimiter.
			if (parameters.Count> 7)
			{
				str1 = "";
				if (!Utils.param_is_missing(parameters[7]))
				{
					num = 0;
					if (!Utils.coerce_to_double(parameters[7], ref num))
					{
						return "Error: LastValue is not valid";
					}
					Utils.dbl_to_str_no_lastzeros(ref str1, num, 15);
					// The value lands directly after the seventh delimiter, so with "," as the
					// delimiter the text reads "...,PjumpUp-value,100)" with no extra separator.
					str = str + str1;
				}
			}
			// Every path that does not return an error closes the call here.
			return str + ")";
		}

		string DevExpress.Spreadsheet.Functions.IFunction.GetName(global::System.Globalization.CultureInfo culture)
		{
			return this.functionName;
		}
	}

	/// <summary>
	/// Takes mu and sigma, then an optional LastValue, an optional TimeStamp range or array and an
	/// optional logreturn flag, and returns "LantarioTimeGBM(...)" text.
	/// </summary>
	public class LantarioTimeGBMObject: ICustomFunction
	{
		private string functionName = "LantarioTimeGBMObject";

		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		private readonly ParameterInfo[] functionParameters;

		/// <summary>
		/// Only the two required numbers are named here; the optional slots report errors with
		/// fixed messages.
		/// </summary>
		private static string[] names = new string[]{"mu", "sigma"};

		public string Name
		{
			get{
				return this.functionName;
			}
		}

		ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters
		{
			get{
				return this.functionParameters;
			}
		}

		ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType
		{
			get{
				return ParameterType.Value;
			}
		}

		bool DevExpress.Spreadsheet.Functions.IFunction.Volatile
		{
			get{
				return false;
			}
		}

		public LantarioTimeGBMObject()
			: base()
		{
			// Slot 3 accepts a Reference or Array, so a cell range can be passed for TimeStamp.
			// The other slots take single values.
			ParameterInfo[] parameterInfoArray = new ParameterInfo[5];
			ParameterInfo parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[0] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[1] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[2] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Optional);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[3] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[4] = parameterInfo;
			this.functionParameters = parameterInfoArray;
		}

		ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			string str = "LantarioTimeGBM(";
			string str1 = "";
			double num = 0;
			// Reads only indices 0 and 1 without a Count check, which the two Required slots
			// support.
			for (int i = 0; i < 2; i++)
			{
				if (!Utils.coerce_to_double(parameters[i], ref num))
				{
					return "Error: " + names[i] + " is not valid";
				}
				Utils.dbl_to_str_no_lastzeros(ref str1, num, 15);
				str = str + str1 + Utils.list_delimiter;
			}
			// The value is appended without a delimiter after it; the next block supplies the
			// separator for the following slot.
			if (parameters.Count > 2)
			{
				if (!Utils.param_is_missing(parameters[2]))
				{
					num = 0;
					if (!Utils.coerce_to_double(parameters[2], ref num))
					{
						return "Error: LastValue is not valid";
					}
					Utils.dbl_to_str_no_lastzeros(ref str1, num, 15);
					str = str + str1;
				}
			}
			// The delimiter is added whenever a fourth entry exists, even an empty one. An omitted
			// TimeStamp therefore still leaves a blank position, as in
			// "LantarioTimeGBM(0.1,0.2,100,,TRUE)".
			if (parameters.Count > 3)
			{
				str = str + Utils.list_delimiter;
				if (!Utils.param_is_missing(parameters[3]))
				{
					// obj_array_arg writes the array's text form into str1 through its out
					// parameter and returns false when it cannot, which yields the TimeStamp
					// error.
					if (!Utils.obj_array_arg(parameters[3], out str1))
					{
						return "Error: TimeStamp must be a valid array";
					}
					str = str + str1;
				}
			}
			if (parameters.Count > 4)
			{
				bool flag = false;
				str1 = "";
				// Unlike the TimeStamp slot, this delimiter is added only when the flag is
				// present, so an empty fifth argument adds nothing at all.
				if (!Utils.param_is_missing(parameters[4]))
				{
					str = str + Utils.list_delimiter;
					flag = false;
					if (!Utils.GetDefaultArgBool(parameters[4], ref flag))
					{
						return "Error: logreturn must be TRUE or FALSE (1 or 0)";
					}
					str1 = (flag ? "TRUE" : "FALSE");
				}
				str = str + str1;
			}
			// Closes the call text on every successful path.
			return str + ")";
		}

		string DevExpress.Spreadsheet.Functions.IFunction.GetName(global::System.Globalization.CultureInfo culture)
		{
			return this.functionName;
		}
	}

	/// <summary>
	/// Takes mu, sigma and alpha and a final LastValue and returns "LantarioTimeGBMVR(...)" text.
	/// It has no flag argument.
	/// </summary>
	public class LantarioTimeGBMVRObject: ICustomFunction
	{
		private string functionName = "LantarioTimeGBMVRObject";

		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		private readonly ParameterInfo[] functionParameters;

		/// <summary>
		/// Indexed by the loop counter, so the order must match the first three argument slots.
		/// </summary>
		private static string[] names = new string[]{"mu", "sigma", "alpha"};

		public string Name
		{
			get{
				return this.functionName;
			}
		}

		ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters
		{
			get{
				return this.functionParameters;
			}
		}

		ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType
		{
			get{
				return ParameterType.Value;
			}
		}

		bool DevExpress.Spreadsheet.Functions.IFunction.Volatile
		{
			get{
				return false;
			}
		}

		public LantarioTimeGBMVRObject()
			: base()
		{
			// All four slots are Required, yet Evaluate still checks Count and emptiness before
			// reading the fourth.
			ParameterInfo[] parameterInfoArray = new ParameterInfo[4];
			ParameterInfo parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[0] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[1] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[2] = parameterInfo;
			parameterInfo = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
			parameterInfo.ConvertEmptyValueToZero = false;
			parameterInfoArray[3] = parameterInfo;
			this.functionParameters = parameterInfoArray;
		}

		ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			string str = "LantarioTimeGBMVR(";
			string str1 = "";
			double num = 0;
			// With 1, 2 and 3 and "," as the delimiter this gives "LantarioTimeGBMVR(1,2,3,".
			for (int i = 0; i < 3; i++)
			{
				if (!Utils.coerce_to_double(parameters[i], ref num))
				{
					return "Error: " + names[i] + " is not valid";
				}
				Utils.dbl_to_str_no_lastzeros(ref str1, num, 15);
				str = str + str1 + Utils.list_delimiter;
			}
			// An empty LastValue is skipped, which leaves the trailing delimiter from the loop
			// before the closing parenthesis.
			if (parameters.Count > 3)
			{
				str1 = "";
				if (!Utils.param_is_missing(parameters[3]))
				{
					num = 0;
					if (!Utils.coerce_to_double(parameters[3], ref num))
					{
						return "Error: LastValue is not valid";
					}
					Utils.dbl_to_str_no_lastzeros(ref str1, num, 15);
					str = str + str1;
				}
			}
			// The parenthesis is appended on every path that does not return an error.
			return str + ")";
		}

		string DevExpress.Spreadsheet.Functions.IFunction.GetName(global::System.Globalization.CultureInfo culture)
		{
			return this.functionName;
		}
	}
}
