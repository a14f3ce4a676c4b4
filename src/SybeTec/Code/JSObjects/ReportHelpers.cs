using System;
using System.Data;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Chromium.WebBrowser;
using SybeTec.Code.Data;

namespace SybeTec.Code.JSObjects
{
    /// <summary>
    /// 详细报表的记录：本程序的明细记录是通话记录（T_Record），times 为 "开始;结束" 或相对今天的天数
    /// </summary>
    internal static class CoachDriverFormBLL
    {
        public static DataTable GetCoachDriverRecords(string times)
        {
            DateTime begin = DateTime.Now, end = DateTime.Now;
            if (!string.IsNullOrEmpty(times))
            {
                string[] split = times.Split(';');
                if (split.Length > 1)
                {
                    begin = Convert.ToDateTime(split[0]);
                    end = Convert.ToDateTime(split[1]);
                }
                else
                {
                    int days = Convert.ToInt32(times);
                    if (days < -1) days++;
                    begin = DateTime.Now.AddDays(days);
                    if (Convert.ToInt32(times) == -1) end = begin;
                }
            }
            string where = string.Format("WHERE ActualTime BETWEEN '{0:yyyy-MM-dd} 00:00:00' AND '{1:yyyy-MM-dd} 23:59:59'", begin, end);
            return new HistoryData().GetHistoryData(begin, end, where, null) ?? new DataTable();
        }
    }

    /// <summary>
    /// 数据表写成Excel(xls)：首行列名，其余按文本写出
    /// </summary>
    internal class ExcelUtil
    {
        public MemoryStream TableToExcelBytes(DataTable dt)
        {
            IWorkbook wk = new HSSFWorkbook();
            ISheet sheet = wk.CreateSheet(string.IsNullOrEmpty(dt.TableName) ? "Sheet1" : dt.TableName);
            IRow head = sheet.CreateRow(0);
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                head.CreateCell(i, CellType.String).SetCellValue(dt.Columns[i].ColumnName);
            }
            for (int r = 0; r < dt.Rows.Count; r++)
            {
                IRow row = sheet.CreateRow(r + 1);
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    row.CreateCell(i, CellType.String).SetCellValue(dt.Rows[r][i].ToString());
                }
            }
            MemoryStream ms = new MemoryStream();
            wk.Write(ms);
            return ms;
        }
    }

    /// <summary>
    /// 操作日志的文字：页面传来的模块名、操作内容
    /// </summary>
    internal class JsonHelper
    {
        public string Modular(string modular)
        {
            return modular;
        }

        public string Operationcontent(string content)
        {
            return content;
        }
    }

    /// <summary>
    /// 消息的JS对象（报表的查询不注册函数）
    /// </summary>
    internal class JsMessageObject : JSObject
    {
    }
}
