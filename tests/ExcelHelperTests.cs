/*
 * Exports two named series to a workbook and reads the file back with NPOI. The Data sheet must
 * hold a DateTime column, then one column per series headed by its name plus the given suffix.
 * Rows are merged by timestamp, and a series with no value at a time leaves that cell absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using VolatilityTrend2Lite.Utilities;
using Xunit;

namespace VolatilityTrend2Lite.Tests
{
    public class ExcelHelperTests
    {
        [Fact]
        public void ExportWritesEachLineInItsOwnColumnByTime()
        {
            DateTime da1 = new DateTime(2026, 12, 10, 9, 1, 0);
            DateTime da2 = da1.AddMinutes(1);
            DateTime da3 = da1.AddMinutes(2);
            Dictionary<string, SortedDictionary<DateTime, double>> mapData = new Dictionary<string, SortedDictionary<DateTime, double>>()
            {
                ["2612"] = new SortedDictionary<DateTime, double>() { [da1] = 18.5, [da2] = 18.75, [da3] = 19 },
                ["2701"] = new SortedDictionary<DateTime, double>() { [da2] = 20.25, [da3] = 20.5 },
            };
            // A GUID file name avoids clashes between runs, and the finally block deletes the file
            // even when an assertion fails.
            string strPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");

            try
            {
                new ExcelHelper().Export(strPath, "IV", mapData);

                using (FileStream fs = File.OpenRead(strPath))
                {
                    ISheet objSheet = new XSSFWorkbook(fs).GetSheet("Data");
                    Assert.Equal(new[] { "DateTime", "2612 IV", "2701 IV" }, new[] { Cell(objSheet, 0, 0), Cell(objSheet, 0, 1), Cell(objSheet, 0, 2) });
                    // The expected timestamps use DateTime.ToString, so they follow the current
                    // culture's default format.
                    Assert.Equal(new[] { da1.ToString(), da2.ToString(), da3.ToString() }, new[] { Cell(objSheet, 1, 0), Cell(objSheet, 2, 0), Cell(objSheet, 3, 0) });
                    Assert.Equal(new[] { "18.5", "18.75", "19" }, new[] { Cell(objSheet, 1, 1), Cell(objSheet, 2, 1), Cell(objSheet, 3, 1) });
                    // Series 2701 has no value at da1, so that cell is missing and reads as null
                    // rather than empty text.
                    Assert.Equal(new[] { null, "20.25", "20.5" }, new[] { Cell(objSheet, 1, 2), Cell(objSheet, 2, 2), Cell(objSheet, 3, 2) });
                }
            }
            finally
            {
                File.Delete(strPath);
            }
        }

        private static string Cell(ISheet objSheet, int iRow, int iColumn)
        {
            // The null-conditional covers a missing cell only; a missing row would still throw.
            return objSheet.GetRow(iRow).GetCell(iColumn)?.StringCellValue;
        }
    }
}
