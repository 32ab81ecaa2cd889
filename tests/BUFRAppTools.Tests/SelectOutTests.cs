/*
 * Tests the item dialog frm006_SelectOut and the files of choices and formulas that it and
 * clsParameterCategorys read and write in Helpers.SettingsDir. The dialog is shown modeless and
 * its grid is read directly: column 1 holds the tick, column 2 the descriptor and column 3 the
 * item name. The sample is decoded first so the dialog has its 24 items.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BUFRTools;
using Xunit;

namespace BUFRAppTools.Tests
{
    public class SelectOutTests
    {
        static readonly string CategoryFile = Path.Combine(Helpers.SettingsDir, "SelectCategorys.dat");
        static readonly string FormulaFile = Path.Combine(Helpers.SettingsDir, "MathFormula.dat");

        /// <summary>The sample's items with no saved choice, as the start hands them to the dialog.</summary>
        static void ReadSample()
        {
            clsBUFRDataType.Select_Application_Type(1);
            clsBUFRControl.BUFR_ReadData(Helpers.Sample);
            // Deleted before GET_Category_Name, so the choices start from the defaults rather than
            // ones saved by an earlier test.
            File.Delete(CategoryFile);
            clsParameterCategorys.GET_Category_Name(clsBUFRDataType.BUFR_DATATYPE_NUMBER);
        }

        static frm006_SelectOut ShowDialog()
        {
            frm006_SelectOut form = new frm006_SelectOut();
            form.Show();
            // DoEvents handles pending window messages before the grid is read.
            Application.DoEvents();
            return form;
        }

        static bool[] Ticks(frm006_SelectOut form)
        {
            return form.DataGridView1.Rows.Cast<DataGridViewRow>().Select(r => (bool)r.Cells[1].Value).ToArray();
        }

        static bool[] TicksExcept(params int[] unticked)
        {
            // Yields true at each of the 24 indices except those given.
            return Enumerable.Range(0, 24).Select(i => !unticked.Contains(i)).ToArray();
        }

        [Fact]
        public void Load_ShowsTheDecodedItemsTickedFromTheChoices()
        {
            ReadSample();
            // Set after the choices are loaded, so the unticked row 20 shows that the ticks come
            // from SELECT_OUT.
            clsParameterCategorys.SELECT_OUT[20] = 0;

            using (frm006_SelectOut form = ShowDialog())
            {
                Assert.Equal(24, form.DataGridView1.Rows.Count);
                Assert.Equal(clsParameterCategorys.SELECT_CODE, form.DataGridView1.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[2].Value));
                Assert.Equal("0 11 003", form.DataGridView1.Rows[20].Cells[2].Value);
                Assert.Equal(":風の東西成分", form.DataGridView1.Rows[20].Cells[3].Value);
                Assert.Equal(TicksExcept(20), Ticks(form));
                Assert.Contains("[お試し版]", form.Text);
                Assert.True(clsCommon.gVersion_Demo);
            }
        }

        [Fact]
        public void Buttons_TickAllNoneOrTheChosenItems()
        {
            ReadSample();

            using (frm006_SelectOut form = ShowDialog())
            {
                // Button2 unticks only rows 17 to 23; rows 0 to 16 stay ticked.
                form.Button2.PerformClick();
                Assert.Equal(TicksExcept(17, 18, 19, 20, 21, 22, 23), Ticks(form));

                form.cmbCName.SelectedItem = "0 11 004";
                form.cmbCType.SelectedItem = ":S/N 比";
                form.Button5.PerformClick();
                // After a code and an item name are chosen, Button5 ticks rows 21 and 23 again.
                Assert.Equal(TicksExcept(17, 18, 19, 20, 22), Ticks(form));

                // Button1 ticks every row.
                form.Button1.PerformClick();
                Assert.Equal(TicksExcept(), Ticks(form));
            }
        }

        [Fact]
        public void OkWritesTheChoicesAndCancelLeavesThem()
        {
            ReadSample();

            frm006_SelectOut form = ShowDialog();
            form.DataGridView1.Rows[20].Cells[1].Value = false;
            form.btnCancel.PerformClick();
            Assert.False(clsCommon.gOk_CancelFlag);
            // Cancel writes no choice file.
            Assert.False(File.Exists(CategoryFile));

            form = ShowDialog();
            form.DataGridView1.Rows[3].Cells[1].Value = false;
            form.DataGridView1.Rows[18].Cells[1].Value = false;
            form.btnGo.PerformClick();
            Assert.True(clsCommon.gOk_CancelFlag);
            // The file gets one line per row, "1" or "0". Row 3 is written as ticked despite the
            // untick, as rows 0 to 16 always are, while row 18 keeps its "0".
            Assert.Equal(TicksExcept(18).Select(t => t ? "1" : "0"), File.ReadAllLines(CategoryFile));
        }

        [Fact]
        public void ReadCategoryData_FillsWhatTheFileLacks()
        {
            Directory.CreateDirectory(Helpers.SettingsDir);
            // 17 zeros, an unreadable "x" and two ones: 20 lines for 24 items.
            string[] lines = Enumerable.Repeat("0", 17).Concat(new[] { "x", "1", "1" }).ToArray();
            File.WriteAllLines(CategoryFile, lines);

            Assert.Equal(0, clsParameterCategorys.READ_Category_Data(24));
            // The first 17 are read as 1 whatever the file says, "x" is read as 0, and the four
            // missing lines become 0.
            Assert.Equal(Enumerable.Repeat(1, 17).Concat(new[] { 0, 1, 1, 0, 0, 0, 0 }), clsParameterCategorys.SELECT_OUT);

            File.Delete(CategoryFile);
            Assert.Equal(0, clsParameterCategorys.READ_Category_Data(24));
            // With no file, every item is ticked.
            Assert.Equal(Enumerable.Repeat(1, 24), clsParameterCategorys.SELECT_OUT);
        }

        [Fact]
        public void MathFormulaData_RoundTripsAndDefaults()
        {
            clsBUFRDataType.Select_Application_Type(1);
            clsBUFRDataType.Select_BUFR_DataType(Helpers.Sample);
            string[] formulas = Enumerable.Repeat("", 24).ToArray();
            formulas[20] = "X*0.1";
            formulas[23] = "Sqrt(X)";

            Assert.Equal(0, clsParameterCategorys.WRITE_MathFormula_Data(formulas));
            // Cleared, so the read must fill it from the file.
            clsParameterCategorys.SELECT_CAL = null;
            Assert.Equal(0, clsParameterCategorys.READ_MathFormula_Data(24));
            Assert.Equal(formulas, clsParameterCategorys.SELECT_CAL);

            File.Delete(FormulaFile);
            Assert.Equal(0, clsParameterCategorys.READ_MathFormula_Data(24));
            // Without the file, item 15 gets its default formula and item 20 an empty one.
            Assert.Equal("X-2048", clsParameterCategorys.SELECT_CAL[14]);
            Assert.Equal("", clsParameterCategorys.SELECT_CAL[20]);

            // An array with a null entry is refused with -1000. The file is deleted afterwards so
            // no saved formula carries over to other tests.
            Assert.Equal(-1000, clsParameterCategorys.WRITE_MathFormula_Data(new string[] { "X", null }));
            File.Delete(FormulaFile);
        }
    }
}
