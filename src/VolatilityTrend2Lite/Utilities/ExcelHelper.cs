/*
 * Writes several time series to one .xlsx sheet with NPOI: column 0 holds the times, and each
 * series gets its own column to the right. Export opens the output file and takes the keys of the
 * series with the most points as the shared timeline. It writes one row per time, then places each
 * series' values on the row of the matching time. GetRow and SetCell create rows and cells on
 * demand, and every cell, times and numbers included, is written as text.
 */
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VolatilityTrend2Lite.Utilities
{
    class ExcelHelper
    {
        public void Export(string strOutputPath, string strName, Dictionary<string, SortedDictionary<DateTime, double>> mapExportData)
        {
            IWorkbook objWorkbook = new XSSFWorkbook();
            ISheet objSheet = objWorkbook.CreateSheet("Data");
            IRow objRow = objSheet.CreateRow(0);
            int iCellIndex = 0;
            // Row 0 is the header row; after this, iCellIndex is 1, the first data column, and
            // WriteData advances it.
            objRow.CreateCell(iCellIndex++).SetCellValue("DateTime");

            // FileMode.Create creates or truncates the file before any data is read, so an empty
            // input still leaves a workbook holding only the header.
            using (FileStream fs = new FileStream(strOutputPath, FileMode.Create, FileAccess.Write))
            {
                List<DateTime> arrTime = GetMaxTime(mapExportData);
                // Null only when the dictionary has no series; then only the header row is
                // written.
                if (arrTime != null)
                {
                    var mapTimeIndex = WriteTime(arrTime, objSheet);
                    WriteData(mapExportData, ref iCellIndex, mapTimeIndex, objSheet, strName);

                    // iCellIndex ends as 1 plus the series count, so every used column, including
                    // the time column, is auto-sized.
                    for (int i = 0; i < iCellIndex; i++)
                        objSheet.AutoSizeColumn(i);
                }
                objWorkbook.Write(fs);
            }
        }

        private List<DateTime> GetMaxTime(Dictionary<string, SortedDictionary<DateTime, double>> arrSource)
        {
            List<DateTime> arrResult = null;
            var arrChartList = arrSource.ToList();

            for (int i = 0; i < arrChartList.Count; i++)
            {
                // Strict less-than keeps the first of several series that tie for the largest
                // count. Example: series of 3 and 5 points give the 5-point series' keys as the
                // timeline.
                if (arrResult == null || arrResult.Count < arrChartList[i].Value.Count) arrResult = arrChartList[i].Value.Keys.ToList();
            }

            return arrResult;
        }

        private Dictionary<DateTime, int> WriteTime(List<DateTime> arrTime, ISheet objSheet)
        {
            Dictionary<DateTime, int> mapTimeIndex = new Dictionary<DateTime, int>();

            for (int i = 0; i < arrTime.Count; i++)
            {
                IRow objRow = GetRow(objSheet, i + 1);
                // Times are written with DateTime.ToString(), so their text follows the current
                // culture.
                SetCell(objRow, 0, arrTime[i].ToString());

                // 儲存 Index 查詢用
                mapTimeIndex[arrTime[i]] = i + 1;
            }

            return mapTimeIndex;
        }

        private void WriteData(Dictionary<string, SortedDictionary<DateTime, double>> mapChart, ref int iCellIndex, Dictionary<DateTime, int> mapTimeIndex, ISheet objSheet, string strSuffix = "")
        {
            var arrChartList = mapChart.ToList();

            for (int i = 0; i < arrChartList.Count; i++)
            {
                var arrChartData = arrChartList[i].Value.ToList();
                var objRow = GetRow(objSheet, 0);
                // The header is the series key, a space, then the suffix passed in as strName.
                SetCell(objRow, iCellIndex, arrChartList[i].Key + " " + strSuffix);

                for (int j = 0; j < arrChartData.Count; j++)
                {
                    // Points whose time is not on the chosen timeline are dropped, so a series
                    // with times of its own loses those values.
                    if (mapTimeIndex.ContainsKey(arrChartData[j].Key))
                    {
                        objRow = GetRow(objSheet, mapTimeIndex[arrChartData[j].Key]);
                        SetCell(objRow, iCellIndex, arrChartData[j].Value.ToString());
                    }
                }

                // 更新往下一格
                iCellIndex++;
            }
        }

        private IRow GetRow(ISheet objSheet, int iRowIndex)
        {
            IRow objResult = objSheet.GetRow(iRowIndex);

            if (objResult == null)
                objResult = objSheet.CreateRow(iRowIndex);

            return objResult;
        }

        private void SetCell(IRow objRow, int iCellIndex, string strData)
        {
            ICell objCell = objRow.GetCell(iCellIndex);

            if (objCell == null)
                objCell = objRow.CreateCell(iCellIndex, CellType.String);

            objCell.SetCellValue(strData);
        }
    }
}
