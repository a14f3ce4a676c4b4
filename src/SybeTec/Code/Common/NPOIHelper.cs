/*
 * Converts between Excel workbooks and ADO.NET tables using NPOI, in both directions. The two
 * ReadToDataTable overloads open a file and pick a sheet by name or by index. They take row 0 as
 * the header and copy each later row into a DataTable, converting cells by their type or by a
 * formula's cached result. The three writers create or overwrite a file and choose the .xls (HSSF)
 * or .xlsx (XSSF) workbook model from the extension. They write a header row of strings and then
 * data rows, and serialize the workbook into the still-open stream at the end. No state is shared
 * between calls, and each method catches its own exceptions, logs them through LogHelper and
 * reports failure as a null table or a false result.
 */
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.Util;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;

namespace SybeTec.Code.Common
{
    public class NPOIHelper
    {
        /// <summary>
        /// 把Excel文件的内容(Sheet)，读取为一个DataTable。
        /// </summary>
        /// <param name="file">excel文件路径</param>
        /// <param name="sheetname">内容所在的Sheet名称</param>
        /// <returns>表示Excel Sheet的DataTable</returns>
        public static DataTable ReadToDataTable(string file, string sheetname)
        {
            // dt stays null until the header is known, so a missing file, an empty first row or a
            // header with no cells all return null rather than an empty table.
            DataTable dt = null;
            try
            {
                // Checked before opening the stream, so a missing path returns null without going
                // through the catch-and-log path.
                if (!File.Exists(file)) return dt;
                IWorkbook wk = null;
                ISheet sheet=null;
                using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    // WorkbookFactory detects the format from the stream content, so both .xls and
                    // .xlsx files are read whatever their extension.
                    wk = WorkbookFactory.Create(fs);
                    // If no sheet has this name, the next line fails; the exception is logged in
                    // the catch block and null is returned.
                    sheet = wk.GetSheet(sheetname);
                    IRow rowTitle = null;
                    rowTitle = sheet.GetRow(0);
                    if (rowTitle == null) return dt;

                    // Maps header text to its column index, and only cells that exist in the
                    // header row are visited. Example: headers "Name", "Age", "Name" in columns 0,
                    // 1, 2 give {Name:0, Age:1}, so column 2 is never read.
                    Dictionary<string, int> titles = new Dictionary<string, int>();
                    //获取表头部分，忽略重复表头
                    foreach (ICell c in rowTitle.Cells) {
                        bool isnew = !titles.ContainsKey(c.ToString());
                        if (isnew) {
                            titles.Add(c.ToString(), c.ColumnIndex);
                        }
                    }

                    if (titles.Count == 0) return dt;
                    // Values here and the column loop below enumerate the same dictionary in the
                    // same order, so columns[j] is the sheet column that feeds table column j.
                    List<int> columns = titles.Values.ToList();

                    dt = new DataTable();
                    foreach (KeyValuePair<string, int> kv in titles)
                    {
                        // Columns are added by name only, so the table's column names are the
                        // header texts, in order of each title's first occurrence.
                        dt.Columns.Add(kv.Key);
                    }

                    ICell c2 = null;
                    object value=null;
                    // LastRowNum is the zero-based index of the last row, so the loop is inclusive
                    // and starts at 1 to skip the header. Rows absent from the sheet come back
                    // null and produce no DataRow.
                    for (int i = 1; i <= sheet.LastRowNum; i++)
                    {
                        rowTitle = sheet.GetRow(i);
                        if (rowTitle == null) continue;
                        DataRow drow = dt.NewRow();
                        // Only header-mapped columns are read; cells in columns without a header
                        // are dropped.
                        for (int j = 0; j < titles.Count; j++ )
                        {
                            c2 = rowTitle.GetCell(columns[j]);
                            // A cell absent from the row becomes DBNull, the same as a blank cell.
                            if (c2 == null) { value = DBNull.Value; }
                            else
                            {
                                // For a formula cell the switch uses the type of its cached
                                // result, so the last value Excel computed is stored rather than
                                // the formula text; nothing is recalculated here.
                                switch (c2.CellType == CellType.Formula ? c2.CachedFormulaResultType : c2.CellType)
                                {
                                    case CellType.Blank:
                                        value = DBNull.Value;
                                        break;
                                    case CellType.Boolean:
                                        value = c2.BooleanCellValue;
                                        break;
                                    case CellType.Numeric:
                                        // Excel stores dates as numbers, so a date-style number
                                        // format turns the value into a DateTime; otherwise the
                                        // raw double is kept.
                                        if (DateUtil.IsCellDateFormatted(c2))
                                            value = c2.DateCellValue;
                                        else
                                            value = c2.NumericCellValue;
                                        break;
                                    case CellType.String:
                                        value = c2.StringCellValue;
                                        break;
                                    // Remaining types, such as Error, fall back to the cell's text
                                    // rendering.
                                    default:
                                        value = c2.ToString();
                                        break;
                                }
                            }
                            // Assigning by position j keeps each value under the column created
                            // from the same dictionary entry.
                            drow[j] = value;
                        }
                        // A row whose mapped cells are all blank or missing is still added, as a
                        // row of DBNull values.
                        dt.Rows.Add(drow);
                    }
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                // An exception raised after dt was created returns the table as far as it was
                // filled, so a caller can receive a partial table; before that point the result is
                // null.
                LogHelper.Log("读取Excel文件内容时发生异常："+ex.ToString());
            }
            return dt;
        }

        /// <summary>
        /// 把Excel文件的内容(Sheet)，读取为一个DataTable。
        /// </summary>
        /// <param name="file">excel文件路径</param>
        /// <param name="sheetindex">内容所在的Sheet索引,从0起</param>
        /// <returns>表示Excel Sheet的DataTable</returns>
        public static DataTable ReadToDataTable(string file , int sheetindex)  
        {
            // Same procedure as the name-based overload; only the sheet lookup differs.
            DataTable dt = null;
            try
            {
                if (!File.Exists(file)) return dt;
                IWorkbook wk = null;
                ISheet sheet = null;
                using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    wk = WorkbookFactory.Create(fs);
                    // Selects the sheet by its zero-based position in the workbook's sheet order
                    // instead of by name.
                    sheet = wk.GetSheetAt(sheetindex);
                    IRow rowTitle = null;
                    rowTitle = sheet.GetRow(0);
                    if (rowTitle == null) return dt;

                    Dictionary<string, int> titles = new Dictionary<string, int>();
                    //获取表头部分，忽略重复表头
                    foreach (ICell c in rowTitle.Cells)
                    {
                        // Duplicate titles keep the first column index, as in the other overload.
                        bool isnew = !titles.ContainsKey(c.ToString());
                        if (isnew)
                        {
                            titles.Add(c.ToString(), c.ColumnIndex);
                        }
                    }

                    if (titles.Count == 0) return dt;
                    List<int> columns = titles.Values.ToList();

                    dt = new DataTable();
                    foreach (KeyValuePair<string, int> kv in titles)
                    {
                        dt.Columns.Add(kv.Key);
                    }

                    ICell c2 = null;
                    object value = null;
                    // Same inclusive, header-skipping row loop with the same cell conversion rules
                    // as the name-based overload.
                    for (int i = 1; i <= sheet.LastRowNum; i++)
                    {
                        rowTitle = sheet.GetRow(i);
                        if (rowTitle == null) continue;
                        DataRow drow = dt.NewRow();
                        for (int j = 0; j < titles.Count; j++)
                        {
                            c2 = rowTitle.GetCell(columns[j]);
                            if (c2 == null) { value = DBNull.Value; }
                            else
                            {
                                switch (c2.CellType == CellType.Formula ? c2.CachedFormulaResultType : c2.CellType)
                                {
                                    case CellType.Blank:
                                        value = DBNull.Value;
                                        break;
                                    case CellType.Boolean:
                                        value = c2.BooleanCellValue;
                                        break;
                                    case CellType.Numeric:
                                        if (DateUtil.IsCellDateFormatted(c2))
                                            value = c2.DateCellValue;
                                        else
                                            value = c2.NumericCellValue;
                                        break;
                                    case CellType.String:
                                        value = c2.StringCellValue;
                                        break;
                                    default:
                                        value = c2.ToString();
                                        break;
                                }
                            }
                            drow[j] = value;
                        }
                        dt.Rows.Add(drow);
                    }
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                // As in the other overload, a partially filled table can be returned after an
                // exception.
                LogHelper.Log("读取Excel文件内容时发生异常：" + ex.ToString());
            }
            return dt;
        }

        /// <summary>
        /// Writes dt to a new workbook at path. titlemaps maps DataTable column names (keys) to
        /// header texts (values), and its order sets the column order. Returns true on success or
        /// when there is nothing to write, and false after logging an exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool PageSaveToXls(string path, DataTable dt,Dictionary<string,string>titlemaps)
        {
            try
            {
                // An empty or null table returns before the FileStream is opened, so no file is
                // created or overwritten.
                if (dt == null || dt.Rows.Count == 0) return true;
                IWorkbook wk = null;
                ISheet sheet = null;
                // FileMode.Create truncates any existing file here, before the workbook is built.
                using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
                {
                    //创建excel表格，
                    string extension = Path.GetExtension(path);
                    // An extension other than .xls or .xlsx leaves wk null, so the first
                    // CreateSheet call throws and the method returns false, leaving the created
                    // file empty.
                    switch (extension.ToLower())
                    {
                        case ".xls":
                            wk = new HSSFWorkbook();
                            break;
                        case ".xlsx":
                            wk = new XSSFWorkbook();
                            break;
                    }
                    //如果dt数据量较大，可以分sheet保存;excel 两个工具最多保存（2003是65535行，2007是104万行）
                    //数据插入到excel表

                    int result = 0;
                    // result counts data rows on the current sheet, pagerow is the sheet row of
                    // the last data row, and pagenumb numbers the sheet names.
                    int pagerow = 0;
                    int pagenumb = 1;
                    int step = 0;
                    List<string> keys = null;
                    IRow titlerow = null;
                    foreach (DataRow dr in dt.Rows)
                    {
                        // result is 0 on the first row and again after each page break, and each
                        // such break starts a new sheet with its own header row.
                        if (result == 0)//换页
                        {
                            // Sheets are named Sheet1, Sheet2, and so on in page order.
                            sheet = wk.CreateSheet("Sheet" + pagenumb);
                            //创建表头
                            step = 0;
                            titlerow = sheet.CreateRow(0);
                            // Header cells come from titlemaps.Values in the same order as the
                            // Keys used for the data cells, so each header sits above its data.
                            foreach(var o in titlemaps.Values.ToList()) {
                                ICell cell = titlerow.CreateCell(step, CellType.String);
                                cell.SetCellValue(o);
                                step++;
                            }
                        }
                        //从第二行开始加数据
                        pagerow++;
                        keys = titlemaps.Keys.ToList();
                        // pagerow restarts at 1 on each new sheet because the header occupies row
                        // 0.
                        titlerow = sheet.CreateRow(pagerow);
                        for (int i = 0; i < keys.Count; i++)
                        {
                            ICell cell = titlerow.CreateCell(i, CellType.String);
                            // Every value is written as text through ToString, so a DBNull becomes
                            // an empty string. A key with no matching DataTable column throws and
                            // ends in the catch with false.
                            cell.SetCellValue(dr[keys[i]].ToString());
                        }
                        result++;
                        // A page break happens after the 60001st data row on a sheet, so each
                        // sheet holds the header plus rows 1..60001, below the .xls limit of 65536
                        // rows. Example: 130000 rows give Sheet1 and Sheet2 with 60001 rows each
                        // and Sheet3 with 9998.
                        if (result > 60000)
                        {
                            result = 0;
                            pagerow = 0;
                            pagenumb++;
                        }
                    }
                    // The workbook is built in memory and written only here, so the file holds no
                    // data until this call completes.
                    wk.Write(fs);
                    fs.Close();
                }
                return true;
            }
            catch(Exception ex)
            {
                LogHelper.Log("导出Excel出错:"+ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 将DataSet对象中的内容存放到excel中
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        public static bool DataSetToExcel(DataSet ds,string file)
        {
            try
            {
                // Returns true without creating a file when there are no tables; otherwise every
                // table, even one with no rows, becomes its own sheet.
                if (ds == null || ds.Tables.Count == 0) return true;
                IWorkbook wk = null;
                ISheet sheet = null;
                int sheetno = 1;
                // The @ prefix on a variable name has no effect; the path is used as given and any
                // existing file is truncated.
                using (FileStream fs = new FileStream(@file, FileMode.Create, FileAccess.ReadWrite))
                {
                    string path = Path.GetExtension(@file);
                    string extension = path.ToLower();
                    // As in PageSaveToXls, only .xls and .xlsx produce a workbook; any other
                    // extension leaves wk null, and the first CreateSheet ends in the catch with
                    // false.
                    switch (extension)
                    {
                        case ".xls":
                            wk = new HSSFWorkbook();
                            break;
                        case ".xlsx":
                            wk = new XSSFWorkbook();
                            break;
                    }
                    foreach (DataTable dt in ds.Tables)
                    {
                        // sheetno advances only for unnamed tables. Example: tables named "",
                        // "Orders", "" become the sheets Sheet1, Orders and Sheet2.
                        if(string.IsNullOrEmpty(dt.TableName))
                        {
                            sheet = wk.CreateSheet("Sheet" + sheetno);
                            sheetno++;
                        }else
                        {
                            sheet = wk.CreateSheet(dt.TableName);
                        }

                        //header
                        int rowindex = 0;
                        object cell = null;
                        // The header row is written only when the table has columns, so data
                        // starts at row 1, or at row 0 when there are no columns.
                        if (dt.Columns.Count > 0)
                        {
                            int childindex = 0;
                            var headrow = sheet.CreateRow(rowindex);
                            foreach (DataColumn col in dt.Columns)
                            {
                                ICell cel = headrow.CreateCell(childindex, CellType.String);
                                cel.SetCellValue(col.ColumnName);
                                childindex++;
                            }
                            rowindex++;
                        }

                        foreach (DataRow dr in dt.Rows)
                        {
                            var datarow = sheet.CreateRow(rowindex);
                            // dr[childindex] reads by position in dt.Columns order, so data cell j
                            // always sits under header j.
                            int childindex = 0;
                            foreach (DataColumn col in dt.Columns)
                            {
                                //单行加入,值类型做转换处理
                                cell = dr[childindex];
                                // Every data cell is created as a string cell, and its value is
                                // whatever CheckData.Check_String returns for the field.
                                ICell cel = datarow.CreateCell(childindex, CellType.String);
                                if (cell == null)
                                    cel.SetCellValue(string.Empty);
                                else
                                {
                                    cel.SetCellValue(CheckData.Check_String(cell));
                                }
                                childindex++;
                            }
                            rowindex++;
                        }
                    }

                    // As in the other writers, the workbook is serialized only after all sheets
                    // are filled.
                    wk.Write(fs);
                    fs.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("导出Excel出错:"+ ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 将datatable对象中内容导出到excel中
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        public static bool DataTableToExcel(DataTable dt, string file,bool ignoreformat=false)
        {
            // Writes one table to one sheet. Cells are typed by each column's DataType unless
            // ignoreformat is true, in which case every value goes out as text. Returns true on
            // success or for empty input, and false after logging an exception.
            try
            {
                // Like the other writers, null or row-less input returns true without touching the
                // file.
                if (dt == null || dt.Rows.Count == 0) return true;
                IWorkbook wk = null;
                ISheet sheet = null;
                using (FileStream fs = new FileStream(file, FileMode.Create, FileAccess.ReadWrite))
                {
                    //创建excel表格，
                    string path = Path.GetExtension(@file);
                    string extension = path.ToLower();
                    switch (extension)
                    {
                        case ".xls":
                            wk = new HSSFWorkbook();
                            break;
                        case ".xlsx":
                            wk = new XSSFWorkbook();
                            break;
                    }
                    // The sheet takes the table's name, or Sheet1 when it has none, and all rows
                    // go to this one sheet with no splitting.
                    sheet = wk.CreateSheet(string.IsNullOrEmpty(dt.TableName) ? "Sheet1" : dt.TableName);
                    int rowIndex = 0;
                    //header
                    if (dt.Columns.Count > 0)
                    {
                        int childindex = 0;
                        var headrow = sheet.CreateRow(rowIndex);
                        foreach (DataColumn col in dt.Columns)
                        {
                            ICell cell2 = headrow.CreateCell(childindex, CellType.String);
                            cell2.SetCellValue(col.ColumnName);
                            childindex++;
                        }
                        rowIndex++;
                    }

                    //如果dt数据量较大，可以分sheet保存;excel 两个工具最多保存（2003是65535行，2007是104万行）
                    //数据插入到excel表
                    object obj = null;
                    ICell cell = null;
                    ICellStyle bf = null;
                    ICellStyle nf = null;
                    ICellStyle tf = null;
                    ICellStyle std = null;
                    ICellStyle df = null;
                    // Styles are created only for typed output; with ignoreformat they stay null
                    // and are never applied.
                    if (!ignoreformat) {
                        //数据格式准备,style不能过多创建
                        bf = wk.CreateCellStyle();
                        // "0.00" changes only how the number is displayed, and the full double is
                        // still stored; "0" shows whole numbers and "@" marks a cell as text.
                        bf.DataFormat = wk.CreateDataFormat().GetFormat("0.00");
                        nf = wk.CreateCellStyle();
                        nf.DataFormat = wk.CreateDataFormat().GetFormat("0");
                        tf = wk.CreateCellStyle();
                        tf.DataFormat = wk.CreateDataFormat().GetFormat("@");//强制设置文本格式，不做转换
                        std = wk.CreateCellStyle();
                        std.DataFormat = wk.CreateDataFormat().GetFormat("yyyy-MM-dd");
                        df = wk.CreateCellStyle();
                        df.DataFormat = wk.CreateDataFormat().GetFormat("yyyy-MM-dd HH:mm:ss");
                    }

                    bool flag;
                    string dbtype=string.Empty;
                    DateTime time;
                    foreach (DataRow dr in dt.Rows)
                    {
                        var dataRow = sheet.CreateRow(rowIndex);
                        int childindex = 0;
                        foreach (DataColumn col in dt.Columns)
                        {
                            //单行加入
                            cell = null;
                            obj = dr[childindex];

                            if (obj == null)
                            {
                                cell = dataRow.CreateCell(childindex, CellType.String);
                                cell.SetCellValue(string.Empty);
                            }
                            else if (ignoreformat)
                            {
                                // With ignoreformat, every value, DBNull included, passes through
                                // CheckData.Check_String into a string cell.
                                cell = dataRow.CreateCell(childindex, CellType.String);
                                cell.SetCellValue(CheckData.Check_String(obj));
                            }
                            else
                            {
                                dbtype = col.DataType.ToString();
                                // flag is false for DBNull, and then no typed branch below creates
                                // a cell, so that position is left absent rather than empty.
                                flag = obj != DBNull.Value;
                                // Dispatch is on the column's declared type name; types not
                                // listed, such as Guid, fall through to the string branch.
                                switch (dbtype)
                                {
                                    case "System.Boolean":
                                        if (flag)
                                        {
                                            cell = dataRow.CreateCell(childindex, CellType.Boolean);
                                            // Booleans are stored as the formula TRUE() or
                                            // FALSE(), and the text style tf is put on that cell.
                                            if (Convert.ToBoolean(obj))
                                                cell.SetCellFormula("TRUE()");
                                            else
                                                cell.SetCellFormula("FALSE()");
                                            cell.CellStyle = tf;
                                        }
                                        break;
                                    case "System.Byte":
                                    case "System.Int16":
                                    case "System.Int32":
                                        if (flag)
                                        {
                                            cell = dataRow.CreateCell(childindex, CellType.Numeric);
                                            // Byte, Int16 and Int32 values are widened to Int32
                                            // and stored as a numeric double with the "0" style.
                                            cell.SetCellValue(Convert.ToInt32(obj));
                                            cell.CellStyle = nf;
                                        }
                                        break;
                                    case "System.Int64":
                                        if (flag)
                                        {
                                            cell = dataRow.CreateCell(childindex, CellType.Numeric);
                                            // Int64 is stored as a double, so magnitudes above
                                            // 2^53 are rounded to the nearest representable value.
                                            cell.SetCellValue(Convert.ToInt64(obj));
                                            cell.CellStyle = nf;
                                        }
                                        break;
                                    case "System.Decimal":
                                    case "System.Single":
                                    case "System.Double":
                                        if (flag)
                                        {
                                            cell = dataRow.CreateCell(childindex, CellType.Numeric);
                                            // Decimal, Single and Double are all converted to
                                            // double and shown with two decimal places.
                                            cell.SetCellValue(Convert.ToDouble(obj));
                                            cell.CellStyle = bf;
                                        }
                                        break;
                                    case "System.DateTime":
                                        if (flag)
                                        {
                                            cell = dataRow.CreateCell(childindex, CellType.Numeric);
                                            time = Convert.ToDateTime(obj);
                                            cell.SetCellValue(time);
                                            // Only the hour is tested, so a time such as 00:30 has
                                            // Hour 0 and gets the date-only style, while 08:00
                                            // gets date and time.
                                            if (time.Hour > 0)
                                            {
                                                cell.CellStyle = df;
                                            }
                                            else
                                            {
                                                cell.CellStyle = std;
                                            }
                                        }
                                        break;
                                    case "System.String":
                                    default:
                                        if (flag)
                                        {
                                            cell = dataRow.CreateCell(childindex, CellType.String);
                                            // String and all unlisted types are written with
                                            // Convert.ToString into a string cell with no style.
                                            cell.SetCellValue(Convert.ToString(obj));
                                        }
                                        break;
                                }
                            }
                            childindex++;
                        }
                        rowIndex++;
                    }
                    // Serialized once after all rows, as in the other writers.
                    wk.Write(fs);
                    fs.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("导出Excel出错："+ex.ToString());
                return false;
            }
        }
    }
}
