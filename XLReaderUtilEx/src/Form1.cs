using System;
using System.Windows.Forms;
using XLReaderLib;

namespace XLReaderUtilEx
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            string path = @"E:\Tests\XLReaderForModelRisk\Пример книги\test_simple2.xlsx";
            string name = @"test_simple2.xlsx";
            // Runs a single-workbook update on fixed local paths with reference style A1, writing
            // the result next to the source file.
            XLReader.Update_LantarioFunctions_BeforeSimulation_Single(path, name, XLReader.REF_A1, @"E:\Tests\XLReaderForModelRisk\Пример книги\test_simple2.xlsx.result");
        }
    }
}
