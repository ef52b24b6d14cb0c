/*
 * Drives Excel through late-bound COM calls (Type.InvokeMember on plain object references) to read
 * and write one workbook. Open starts Excel from its ProgID, opens the file and keeps the
 * application, workbook collection, workbook and first worksheet in four fields. Every cell,
 * picture, page-setup, print, save and chart method works on those fields, so Open must succeed
 * first or they fail on a null reference. Cells are addressed by 1-based row and column or by
 * names such as D5, which TryGetCellRowColNum and GetCellName convert between. Close, also run by
 * Dispose and at the start of each Open, discards unsaved edits and quits Excel.
 */
namespace LORDELIX.IO
{
	using System;
	using LORDELIX.Reflection;
	using System.Reflection;
	using System.Data;
    
    /// <summary>
    /// 使用自动化方式操作Excel文件的代理类。
    /// </summary>
    [CodeHistory("2011-4-15", "王明")]
    [CodeHistory("2011-5-12", "王明", "增加了有关图表的操作。")]
    public class ExcelBroker : IDisposable
    {
        /// <summary>
        /// Letters in column order; a letter's IndexOf plus one is its 1-based value in the base-26
        /// cell names parsed and built below.
        /// </summary>
        private const string allEnChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        /// <summary>
        /// Used only to tell whether the second character of a cell name is a digit, which marks a
        /// one-letter column.
        /// </summary>
        private const string allNumChars = "1234567890";

        private static readonly int excelMaxColNum = ((allEnChars.IndexOf("I") + 1) * 26) + (allEnChars.IndexOf("V") + 1);

        /// <summary>
        /// Typed as object so no interop assembly is needed; Open fills these four references in
        /// order and Close releases and clears them.
        /// </summary>
        private object excelApplication;  
        private object currentWorkbooks;   
        private object currentWorkbook;       
        /// <summary>
        /// The sheet that every cell, picture, page-setup and chart method works on; Open sets it
        /// to the workbook's first sheet and Opened tests it.
        /// </summary>
        private object currentWorksheet;      

        public ExcelBroker()
        {
            // No Excel process is started here; that happens only in Open.
            OpenedExcelFile = "";
        }

        /// <summary>
        /// 已打开Excel文件。
        /// </summary>
        public bool Opened
        {
            get
            {
                // Only the worksheet is tested, as it is the last field Open sets, so an Open that
                // failed partway reads as not opened.
                return this.currentWorksheet != null;
            }
        }

        /// <summary>
        /// 已打开的Excel文件路径。
        /// </summary>
        public string OpenedExcelFile { get; private set; }

        /// <summary>
        /// 版本详细信息。
        /// </summary>
        public string Version
        {
            get
            {
                // Asks the running application for its Version property; with no application there
                // is nothing to ask, so an empty string is returned.
                if (this.excelApplication != null)
                {
                    return DataConvert.TrimNull(excelApplication.GetType().InvokeMember("Version", BindingFlags.GetProperty,
                        null, this.excelApplication, null) as string);
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// 对指定单元格范围设置图片路径(版本：Excel2003)。
        /// </summary>
        /// <param name="beginCellName">单元格名称(例如D5)。</param>
        /// <param name="endCellName">单元格名称(例如D5)。</param>
        /// <param name="imageFile">图片文件路径。</param>
        /// <param name="autoSize">按比例调整大小于指定单元格范围。</param>
        private void SetCellImageFile(string beginCellName, string endCellName, string imageFile, bool autoSize)
        {
            // Inserts the file as a picture on the current worksheet; Pictures is called with
            // Type.Missing to get the whole collection rather than one item.
            object objPictures = this.currentWorksheet.GetType().InvokeMember("Pictures", BindingFlags.InvokeMethod,
                null, this.currentWorksheet, new object[] { Type.Missing });

            object objImage = objPictures.GetType().InvokeMember("Insert", BindingFlags.InvokeMethod,
                null, objPictures, new object[] { imageFile, Type.Missing });

            // The target range's position and size, in points, decide where the picture is placed
            // and how far it may extend.
            object objRange = this.currentWorksheet.GetType().InvokeMember("Range", BindingFlags.GetProperty,
                    null, this.currentWorksheet, new object[] { beginCellName, endCellName });
            double rangeTop = (double)objRange.GetType().InvokeMember("Top", BindingFlags.GetProperty,
                null, objRange, null);
            double rangeLeft = (double)objRange.GetType().InvokeMember("Left", BindingFlags.GetProperty,
                null, objRange, null);
            double rangeWidth = (double)objRange.GetType().InvokeMember("Width", BindingFlags.GetProperty,
                null, objRange, null);
            double rangeHeight = (double)objRange.GetType().InvokeMember("Height", BindingFlags.GetProperty,
                null, objRange, null);
            // The picture's top-left corner is moved onto the range's top-left corner before any
            // scaling, so a shrunk picture stays anchored there.
            objImage.GetType().InvokeMember("Top", BindingFlags.SetProperty, null, objImage, new object[] { rangeTop });
            objImage.GetType().InvokeMember("Left", BindingFlags.SetProperty, null, objImage, new object[] { rangeLeft });

            double imageWidth = (double)objImage.GetType().InvokeMember("Width", BindingFlags.GetProperty,
                null, objImage, null);
            double imageHeight = (double)objImage.GetType().InvokeMember("Height", BindingFlags.GetProperty,
                null, objImage, null);
            if (autoSize)
            {
                // Only a picture larger than the range in either direction is scaled, and only
                // down: a smaller picture keeps its own size even with autoSize set.
                if ((imageHeight > rangeHeight) || (imageWidth > rangeWidth))
                {
                    double wid = rangeWidth / imageWidth;
                    double hei = rangeHeight / imageHeight;
                    // Both sides are multiplied by the smaller ratio, so the picture fits in both
                    // directions and keeps its aspect. Example: a 100 x 50 range and a 200 x 200
                    // picture give wid 0.5 and hei 0.25; wid is larger, so both sides take 0.25
                    // and the picture becomes 50 x 50.
                    if (wid > hei)
                    {
                        objImage.GetType().InvokeMember("Height", BindingFlags.SetProperty, null, 
                            objImage, new object[] { imageHeight * hei });
                        objImage.GetType().InvokeMember("Width", BindingFlags.SetProperty, null,
                            objImage, new object[] { imageWidth * hei });
                    }
                    else
                    {
                        objImage.GetType().InvokeMember("Height", BindingFlags.SetProperty, null,
                            objImage, new object[] { imageHeight * wid });
                        objImage.GetType().InvokeMember("Width", BindingFlags.SetProperty, null,
                            objImage, new object[] { imageWidth * wid });
                    }
                }
            }
            objPictures = null;
            objImage = null;
            objRange = null;
        }

        /// <summary>
        /// 根据单元格名称获取行列序号(列序号最大为256，对应IV)。
        /// </summary>
        /// <param name="cellName">单元格名称(例如D5)。</param>
        /// <param name="rowNum">行序号。</param>
        /// <param name="colNum">列序号，返回0表示输出失败。</param>
        /// <returns>输出情况。</returns>
        public static bool TryGetCellRowColNum(string cellName, out int rowNum, out int colNum)
        {
            //(Excel列数量为 256，行数量为 65536)
            rowNum = 0;
            // A false return can still leave colNum set (AB with no row gives 28 and row 0), so
            // callers must test the return value rather than the outputs.
            colNum = 0;

            // Case and surrounding spaces are ignored, so " d5 " reads as D5; cellName must not be
            // null.
            cellName = cellName.ToUpper().Trim();

            // The shortest name that can pass is one letter followed by one digit.
            if (cellName.Length < 2)
            {
                return false;
            }

            //获取列序
            string leftName;
            int leftNum = 0;
            int rightNum = 0;

            leftName = cellName.Substring(0, 1);
            leftNum = allEnChars.IndexOf(leftName);
            if (leftNum >= 0)
            {
                //字母确定位置从0开始
                leftNum = leftNum + 1;
            }
            else
            {
                //格式错误
                return false;
            }

            // The second character picks the form: a letter means a two-letter column with the row
            // after it, a digit means a one-letter column with the row starting here. A third
            // letter lands in the row text and fails the parse, so at most two letters are
            // accepted.
            leftName = cellName.Substring(1, 1);
            rightNum = allEnChars.IndexOf(leftName);
            if (rightNum >= 0)
            {
                //字母确定位置从0开始
                rightNum = rightNum + 1;
                // Two letters read as base 26 with digits 1 to 26: AB gives 1 * 26 + 2 = 28, IV
                // gives 9 * 26 + 22 = 256.
                colNum = leftNum * 26 + rightNum;

                // The rest must parse as an int and its value is not range-checked, so a row of
                // zero passes here, as does A0 in the one-letter branch.
                if (!int.TryParse(cellName.Substring(2), out rowNum)) 
                {
                    //格式错误
                    return false;
                }
            }
            else if (allNumChars.IndexOf(leftName) >= 0)
            {
                //数字确定位置从1开始
                colNum = leftNum;

                if (!int.TryParse(cellName.Substring(1), out rowNum))
                {
                    //格式错误
                    return false;
                }
            }
            else
            {
                //格式错误
                return false;
            }

            // Only the column has an upper bound: IW gives 9 * 26 + 23 = 257 and is rejected,
            // while IV at 256 passes.
            if (colNum > excelMaxColNum)
            {
                //列序号超过最大列序号
                return false;
            }

            return true;
        }

        /// <summary>
        /// Inverse of TryGetCellRowColNum: builds a name such as D5 from a 1-based row above zero
        /// and a column from 1 to 256, throwing SoftException outside those ranges.
        /// </summary>
        public static string GetCellName(int rowNum, int colNum)
        {
            if (colNum > excelMaxColNum || colNum <= 0)
            {
                throw new SoftException(string.Format("{0}的值已超过允许列值范围[{1}-{2}]", "colNum", 0, excelMaxColNum));
            }

            if (rowNum <= 0)
            {
                throw new SoftException(string.Format("{0}的值不能小于等于0", "rowNum"));
            }

            // Columns 1 to 26 need a single letter, found by 0-based index: column 4 gives D.
            if (colNum <= 26)
            {
                //单列字母
                return allEnChars.Substring(colNum-1, 1) + rowNum.ToString();
            }
            else
            {
                //双列字母
                int leftNum = (colNum - 1) / 26;
                int rightNum = (colNum - 1) % 26;
                // leftNum from (colNum - 1) / 26 is 1-based, hence the - 1, while rightNum from
                // the remainder is already 0-based: 28 gives 1 and 1, AB; 52 gives 1 and 25, AZ;
                // 256 gives 9 and 21, IV.
                return allEnChars.Substring(leftNum - 1, 1) + allEnChars.Substring(rightNum, 1) + rowNum.ToString();
            }
        }

        /// <summary>
        /// 打开Excel文件。
        /// </summary>
        /// <param name="excelFile">文件路径。</param>
        public void Open(string excelFile)
        {
            // A blank path only clears OpenedExcelFile and returns before Close, so any workbook
            // opened earlier stays open and usable.
            if (DataConvert.IsNullOrWhiteSpace(excelFile))
            {
                this.OpenedExcelFile = "";
                return;
            }

            // A new Excel process is started on every call, so the one an earlier Open started
            // is closed and quit first.
            this.Close();
            this.OpenedExcelFile = DataConvert.TrimNull(excelFile);

            // Excel is located by ProgID and created as a late-bound COM object, which needs Excel
            // registered on the machine; if a later step throws, the fields set so far remain
            // until the next Close.
            Type comTypeExcel = Type.GetTypeFromProgID("Excel.Application");
            this.excelApplication = Activator.CreateInstance(comTypeExcel);

            this.currentWorkbooks = this.excelApplication.GetType().InvokeMember("Workbooks", BindingFlags.GetProperty,
                null, this.excelApplication, null);
            // Workbooks.Open takes the path plus fourteen optional arguments, all passed as
            // Type.Missing so Excel applies its defaults.
            this.currentWorkbook = this.currentWorkbooks.GetType().InvokeMember("Open", BindingFlags.InvokeMethod,
                null, this.currentWorkbooks, new object[] { this.OpenedExcelFile, Type.Missing, Type.Missing, 
                Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing, Type.Missing,Type.Missing,
                Type.Missing, Type.Missing, Type.Missing,Type.Missing, Type.Missing });
            // Sheets.Item is 1-based, so the sheet taken is the first by position, whichever sheet
            // was active when the file was saved.
            object sheets = this.currentWorkbook.GetType().InvokeMember("Sheets", BindingFlags.GetProperty,
                null, this.currentWorkbook, null);
            //获取第一个Sheet
            this.currentWorksheet = sheets.GetType().InvokeMember("Item", BindingFlags.GetProperty,
                null, sheets, new object[] { 1 }); 
            sheets = null;
        }  

        /// <summary>
        /// 关闭Excel文件。
        /// </summary>
        public void Close()
        { 
            // Workbook.Close receives false for SaveChanges, so edits not written by Save or
            // SaveAs are dropped without a prompt.
            if (this.currentWorkbook != null)
            {
                this.currentWorkbook.GetType().InvokeMember("Close", BindingFlags.InvokeMethod,
                    null, this.currentWorkbook, new object[] { false, Type.Missing, Type.Missing });
            }

            this.currentWorksheet = null;
            this.currentWorkbook = null;

            // Every step checks for null first, so Close also runs when nothing is open or when it
            // is called twice, as Open and Dispose both do.
            if (this.currentWorkbooks != null)
            {
                this.currentWorkbooks.GetType().InvokeMember("Close", BindingFlags.InvokeMethod,
                    null, this.currentWorkbooks, null);
                this.currentWorkbooks = null;
            }
            if (this.excelApplication != null)
            {
                // Quit ends the Excel application; clearing the field afterwards stops a second
                // Close from calling Quit again.
                this.excelApplication.GetType().InvokeMember("Quit", BindingFlags.InvokeMethod,
                    null, this.excelApplication, null);
                this.excelApplication = null;
            }

            // Forces a collection so the COM wrappers whose references were just cleared can be
            // collected and let go of Excel.
            GC.Collect(); 
        }

        /// <summary>
        /// 打印当前Worksheet(较强系统依赖性)。
        /// </summary>
        public void Print()
        {
            // PrintOut is called on the workbook with all eight arguments left as Type.Missing, so
            // Excel's default printer and print settings apply.
            this.currentWorkbook.GetType().InvokeMember("PrintOut", BindingFlags.InvokeMethod,
                null, this.currentWorkbook, new object[] { Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing });
        }

        /// <summary>
        /// 保存文件。
        /// </summary>
        public void Save()
        {
            // Writes the workbook back to the path that was passed to Open.
            this.currentWorkbook.GetType().InvokeMember("Save", BindingFlags.InvokeMethod,
                null, this.currentWorkbook, null);
        } 

        /// <summary>
        /// 保存文件为不同名称。
        /// </summary>
        /// <param name="fileName">新文件路径。</param>
        public void SaveAs(string fileName)
        {
            // SaveCopyAs writes a copy to fileName while the open workbook keeps its own path, so
            // OpenedExcelFile is unchanged and a later Save still writes to the original file.
            this.currentWorkbook.GetType().InvokeMember("SaveCopyAs", BindingFlags.InvokeMethod,
                null, this.currentWorkbook, new object[] { fileName });
        }

        /// <summary>
        /// 设置单元格值(只能设置基本类型DataType)。
        /// </summary>
        /// <param name="rowNum">行序号。</param>
        /// <param name="colNum">列序号。</param>
        /// <param name="value">单元格值。</param>
        public void SetCellValue(int rowNum, int colNum, object value)
        {
            // Cells.Item is set with the 1-based row and column; the value goes to Excel as is, so
            // only types COM can turn into a cell value work.
            object Cells = this.currentWorksheet.GetType().InvokeMember("Cells", BindingFlags.GetProperty,
                null, this.currentWorksheet, null);
            Cells.GetType().InvokeMember("Item", BindingFlags.SetProperty, null, Cells, new object[] { rowNum, colNum, value });
            Cells = null;
        }

        /// <summary>
        /// 设置单元格值(只能设置基本类型DataType)。
        /// </summary>
        /// <param name="cellName">单元格名称(例如D5)。</param>
        /// <param name="value">单元格值。</param>
        public void SetCellValue(string cellName, object value)
        {
            int rowNum = 0;
            int colNum = 0;
            // Every cell-name overload in this class follows this pattern: parse the name, call
            // the numeric overload, or throw SoftException when the name does not parse.
            if (TryGetCellRowColNum(cellName, out rowNum, out colNum))
            {
                this.SetCellValue(rowNum, colNum, value);
            }
            else
            {
                throw new SoftException("单元格名称参数cellName的值 {0} 格式不正确。", cellName);
            }
        }

        /// <summary>
        /// 获取单元格值(只能获取基本类型DataType)。
        /// </summary>
        /// <param name="rowNum">行序号。</param>
        /// <param name="colNum">列序号。</param>
        /// <returns>单元格值。</returns>
        public object GetCellValue(int rowNum, int colNum)
        {
            //读取单元格内容
            object Cells = this.currentWorksheet.GetType().InvokeMember("Cells", BindingFlags.GetProperty,
                null, this.currentWorksheet, null);
            // The cell is wrapped in a one-cell Range before its value is read.
            object objCell = Cells.GetType().InvokeMember("Item", BindingFlags.GetProperty,
                null, Cells, new object[] { rowNum, colNum });
            object objCellRange = this.currentWorksheet.GetType().InvokeMember("Range", BindingFlags.GetProperty,
                null, this.currentWorksheet, new object[] { objCell, objCell });
            // Value2 returns the raw stored value: numbers come back as double, dates as their
            // serial number rather than DateTime, and an empty cell as null.
            object ret = objCellRange.GetType().InvokeMember("Value2", BindingFlags.GetProperty,
                null, objCellRange, null);
            Cells = null;
            objCell = null;
            objCellRange = null;

            return ret;
        }

        /// <summary>
        /// 获取单元格值(只能获取基本类型DataType)。
        /// </summary>
        /// <param name="cellName">单元格名称(例如D5)。</param>
        /// <returns>单元格值。</returns>
        public object GetCellValue(string cellName)
        {
            int rowNum = 0;
            int colNum = 0;
            if (TryGetCellRowColNum(cellName, out rowNum, out colNum))
            {
                return this.GetCellValue(rowNum, colNum);
            }
            else
            {
                throw new SoftException("单元格名称参数cellName的值 {0} 格式不正确。", cellName);
            }
        }

        public string GetCellString(int rowNum, int colNum)
        {
            object objReturn = this.GetCellValue(rowNum, colNum);
            // An empty cell gives null here, not an empty string; any other value uses its own
            // ToString, so numbers follow the current culture's formatting.
            if (objReturn != null)
            {
                return objReturn.ToString();
            }
            else
            {
                return null;
            }
        }

        public string GetCellString(string cellName)
        {
            int rowNum = 0;
            int colNum = 0;
            if (TryGetCellRowColNum(cellName, out rowNum, out colNum))
            {
                return this.GetCellString(rowNum, colNum);
            }
            else
            {
                throw new SoftException("单元格名称参数cellName的值 {0} 格式不正确。", cellName);
            }
        }

        /// <summary>
        /// 对指定单元格范围设置图片(版本：Excel2003)。
        /// </summary>
        /// <param name="beginCellName">单元格名称(例如D5)。</param>
        /// <param name="endCellName">单元格名称(例如D5)。</param>
        /// <param name="imageData">
        /// 参数可选的值：
        /// 1、图片路径。
        /// 2、字节数组。
        /// 3、Image(System.Drawing)。
        /// 4、null。
        /// </param>
        /// <param name="autoSize">按比例调整大小于指定单元格范围。</param>
        public void SetCellImage(string beginCellName, string endCellName, object imageData, bool autoSize)
        {
            // A null image is accepted and leaves the sheet unchanged.
            if (imageData == null)
            {
                return;
            }
            // A string is used directly as the path of the picture file.
            if (imageData is string)
            {
                SetCellImageFile(beginCellName, endCellName, imageData as string, autoSize);
            }
            else if (imageData is byte[])
            {
                // Bytes are written to one fixed file name in the temp folder, replacing any
                // earlier file, and inserted from there; each call reuses that same file and
                // leaves it in place afterwards.
                string tempPath = System.IO.Path.GetTempPath();
                if (!System.IO.Directory.Exists(tempPath))
                {
                    System.IO.Directory.CreateDirectory(tempPath);
                }
                string imageFile = DirectoryFile.GetValidPath(tempPath) + "excelbroker.jpg";
                DirectoryFile.HardDeleteFile(imageFile);
                System.IO.FileStream fs = new System.IO.FileStream(imageFile, System.IO.FileMode.Create,
                    System.IO.FileAccess.ReadWrite, System.IO.FileShare.None);
                byte[] data = (imageData as byte[]);
                fs.Write(data, 0, data.Length);
                fs.Close();
                SetCellImageFile(beginCellName, endCellName, imageFile, autoSize);

                fs = null;
            }
            else
            {
                // The System.Drawing types are looked up by name at run time, so this class needs
                // no compile-time reference to them; if either cannot be found, SoftException is
                // thrown.
                Type typeImage = AssemblyWork.GetType("System.Drawing.Image");
                Type typeImageFormat = AssemblyWork.GetType("System.Drawing.Imaging.ImageFormat");
                if (typeImage == null || typeImageFormat == null)
                {
                    throw new SoftException("无法获取System.Drawing.Image或System.Drawing.Imaging.ImageFormat类型，请引用相应的程序集。");
                }

                // IsSubclassOf matches derived types such as Bitmap; since Image itself is
                // abstract, every image instance qualifies.
                if (imageData.GetType().IsSubclassOf(typeImage))
                {
                    try
                    {
                        // Image.Save(string, ImageFormat) is called through reflection with the
                        // static ImageFormat.Jpeg value, writing the same temp file the byte-array
                        // branch uses.
                        MethodInfo methodSave = imageData.GetType().GetMethod("Save", new Type[] { typeof(string), typeImageFormat });

                        PropertyInfo propertyJpeg = typeImageFormat.GetProperty("Jpeg");

                        string tempPath = System.IO.Path.GetTempPath();
                        if (!System.IO.Directory.Exists(tempPath))
                        {
                            System.IO.Directory.CreateDirectory(tempPath);
                        }
                        string imageFile = DirectoryFile.GetValidPath(tempPath) + "excelbroker.jpg";
                        DirectoryFile.HardDeleteFile(imageFile);
                        methodSave.Invoke(imageData, new object[] { imageFile, propertyJpeg.GetValue(null, null) });
                        SetCellImageFile(beginCellName, endCellName, imageFile, autoSize);
                    }
                    catch (Exception error)
                    {
                        // Any failure while saving or inserting the picture in this branch is
                        // wrapped in a SoftException that keeps the original exception.
                        throw new SoftException(error, string.Format("将图片信息写入文件出错，原因：{0}", error.Message));
                    }
                }
                else
                {
                    // Every other type is rejected here.
                    throw new SoftException("参数obj类型错误，UpdateSolely操作的object类型参数只支持字节数组、流、图片以及null值。");
                }
            }
        }

        /// <summary>
        /// 设置单元格的大小。
        /// </summary>
        /// <param name="rowNum">行序号。</param>
        /// <param name="colNum">列序号。</param>
        /// <param name="width">宽度。</param>
        /// <param name="height">高度。</param>
        public void SetCellSize(int rowNum, int colNum, int width, int height)
        {
            object Cells = this.currentWorksheet.GetType().InvokeMember("Cells", BindingFlags.GetProperty,
                null, this.currentWorksheet, null);
            object objCell = Cells.GetType().InvokeMember("Item", BindingFlags.GetProperty,
                null, Cells, new object[] { rowNum, colNum });
            object objCellRange = this.currentWorksheet.GetType().InvokeMember("Range", BindingFlags.GetProperty,
                null, this.currentWorksheet, new object[] { objCell, objCell });
            // ColumnWidth and RowHeight act on the cell's whole column and row, so every other
            // cell in them changes too; width is in Excel's character units and height in points.
            objCellRange.GetType().InvokeMember("ColumnWidth", BindingFlags.SetProperty,
                null, objCellRange, new object[] { width });
            objCellRange.GetType().InvokeMember("RowHeight", BindingFlags.SetProperty,
                null, objCellRange, new object[] { height });
            Cells = null;
            objCell = null;
            objCellRange = null;
        }

        /// <summary>
        /// 设置单元格的大小。
        /// </summary>
        /// <param name="cellName">单元格名称(例如D5)。</param>
        /// <param name="width">宽度。</param>
        /// <param name="height">高度。</param>
        public void SetCellSize(string cellName, int width, int height)
        {
            int rowNum = 0;
            int colNum = 0;
            if (TryGetCellRowColNum(cellName, out rowNum, out colNum))
            {
                this.SetCellSize(rowNum, colNum, width, height);
            }
            else
            {
                throw new SoftException("单元格名称参数cellName的值 {0} 格式不正确。", cellName);
            }
        }

        /// <summary>
        /// 设置单元格的字体。
        /// </summary>
        /// <param name="rowNum">行序号。</param>
        /// <param name="colNum">列序号。</param>
        /// <param name="fontName">字体名称。</param>
        /// <param name="fontSize">字体大小。</param>
        /// <param name="fontUnderline">是/否设置下划线。</param>
        /// <param name="fontBold">是/否字体加粗。</param>
        /// <param name="fontItalic">是/否字体倾斜。</param>
        public void SetCellFont(int rowNum, int colNum, string fontName, int fontSize, bool fontUnderline, bool fontBold, bool fontItalic)
        {
            object Cells = this.currentWorksheet.GetType().InvokeMember("Cells", BindingFlags.GetProperty,
                null, this.currentWorksheet, null);
            object objCell = Cells.GetType().InvokeMember("Item", BindingFlags.GetProperty,
                    null, Cells, new object[] { rowNum, colNum });
            object objCellRange = this.currentWorksheet.GetType().InvokeMember("Range", BindingFlags.GetProperty,
                null, this.currentWorksheet, new object[] { objCell, objCell });
            // All five font properties are written on every call, so a caller changing only one
            // must pass the current values of the others.
            object objFont = objCellRange.GetType().InvokeMember("Font", BindingFlags.GetProperty, null, objCellRange, null);
            objFont.GetType().InvokeMember("Name", BindingFlags.SetProperty, null, objFont, new object[] { fontName});
            objFont.GetType().InvokeMember("Size", BindingFlags.SetProperty, null, objFont, new object[] { fontSize});
            objFont.GetType().InvokeMember("Underline", BindingFlags.SetProperty, null, objFont, new object[] { fontUnderline});
            objFont.GetType().InvokeMember("Bold", BindingFlags.SetProperty, null, objFont, new object[] { fontBold});
            objFont.GetType().InvokeMember("Italic", BindingFlags.SetProperty, null, objFont, new object[] { fontItalic});
            Cells = null;
            objCell = null;
            objCellRange = null;
            objFont = null;
        }

        /// <summary>
        /// 设置单元格的字体。
        /// </summary>
        /// <param name="cellName">单元格名称(例如D5)。</param>
        /// <param name="fontName">字体名称。</param>
        /// <param name="fontSize">字体大小。</param>
        /// <param name="fontUnderline">是/否设置下划线。</param>
        /// <param name="fontBold">是/否字体加粗。</param>
        /// <param name="fontItalic">是/否字体倾斜。</param>
        public void SetCellFont(string cellName, string fontName, int fontSize, bool fontUnderline, bool fontBold, bool fontItalic)
        {
            int rowNum = 0;
            int colNum = 0;
            if (TryGetCellRowColNum(cellName, out rowNum, out colNum))
            {
                this.SetCellFont(rowNum, colNum, fontName, fontSize, fontUnderline, fontBold, fontItalic);
            }
            else
            {
                throw new SoftException("单元格名称参数cellName的值 {0} 格式不正确。", cellName);
            }
        }

        /// <summary>
        /// 设置单元格的边框(单实线)。
        /// </summary>
        /// <param name="rowNum">行序号。</param>
        /// <param name="colNum">列序号。</param>
        /// <param name="top">顶部边框粗细。</param>
        /// <param name="left">左边部边框粗细。</param>
        /// <param name="bottom">底部边框粗细。</param>
        /// <param name="right">右边部边框粗细。</param>
        public void SetCellSolidBorder(int rowNum, int colNum, int top, int left, int bottom, int right)
        {
            // Each of the four edges is taken from Borders by index and given its own weight; the
            // weights go to Excel unchanged and the line style is not set here.
            object Cells = this.currentWorksheet.GetType().InvokeMember("Cells", BindingFlags.GetProperty,
                null, this.currentWorksheet, null);
            object objCell = Cells.GetType().InvokeMember("Item", BindingFlags.GetProperty,
                    null, Cells, new object[] { rowNum, colNum });
            object objCellRange = this.currentWorksheet.GetType().InvokeMember("Range", BindingFlags.GetProperty,
                null, this.currentWorksheet, new object[] { objCell, objCell });
            //设置边框
            object objBorders = objCellRange.GetType().InvokeMember("Borders", BindingFlags.GetProperty, null, objCellRange, null);
            //设置顶部边框
            object oBorderItem = objBorders.GetType().InvokeMember("Item", BindingFlags.GetProperty, 
                null, objBorders, new object[] { 3 });
            oBorderItem.GetType().InvokeMember("Weight", BindingFlags.SetProperty, null, oBorderItem, new object[] { top });
            //设置左边框
            oBorderItem = objBorders.GetType().InvokeMember("Item", BindingFlags.GetProperty,
                null, objBorders, new object[] { 1 });
            oBorderItem.GetType().InvokeMember("Weight", BindingFlags.SetProperty, null, oBorderItem, new object[] { left });
            //设置底部边框
            oBorderItem = objBorders.GetType().InvokeMember("Item", BindingFlags.GetProperty,
                null, objBorders, new object[] { 4 });
            oBorderItem.GetType().InvokeMember("Weight", BindingFlags.SetProperty, null, oBorderItem, new object[] { bottom });
            //设置右边框
            oBorderItem = objBorders.GetType().InvokeMember("Item", BindingFlags.GetProperty,
                null, objBorders, new object[] { 2 });
            oBorderItem.GetType().InvokeMember("Weight", BindingFlags.SetProperty, null, oBorderItem, new object[] { right });

            Cells = null;
            objCell = null;
            objCellRange = null;
            objBorders = null;
            oBorderItem = null;
        }

        /// <summary>
        /// 设置单元格的边框(单实线)。
        /// </summary>
        /// <param name="cellName">单元格名称(例如D5)。</param>
        /// <param name="top">顶部边框粗细。</param>
        /// <param name="left">左边部边框粗细。</param>
        /// <param name="bottom">底部边框粗细。</param>
        /// <param name="right">右边部边框粗细。</param>
        public void SetCellSolidBorder(string cellName, int top, int left, int bottom, int right)
        {
            int rowNum = 0;
            int colNum = 0;
            if (TryGetCellRowColNum(cellName, out rowNum, out colNum))
            {
                this.SetCellSolidBorder(rowNum, colNum, top, left, bottom, right);
            }
            else
            {
                throw new SoftException("单元格名称参数cellName的值 {0} 格式不正确。", cellName);
            }
        }

        /// <summary>
        /// 设置页眉。
        /// </summary>
        /// <param name="leftText">左侧内容。</param>
        /// <param name="centerText">中间内容。</param>
        /// <param name="rightText">右侧内容。</param>
        public void SetPageHeader(string leftText, string centerText, string rightText)
        {
            object objPageSetup = this.currentWorksheet.GetType().InvokeMember("PageSetup", BindingFlags.GetProperty,
                null, this.currentWorksheet, null);
            // A null section is skipped and keeps its current text, while an empty string replaces
            // it with nothing.
            if (leftText != null)
            {
                objPageSetup.GetType().InvokeMember("LeftHeader", BindingFlags.SetProperty, null, objPageSetup, new object[] { leftText });
            }
            if (centerText != null)
            {
                objPageSetup.GetType().InvokeMember("CenterHeader", BindingFlags.SetProperty, null, objPageSetup, new object[] { centerText });
            }
            if (rightText != null)
            {
                objPageSetup.GetType().InvokeMember("RightHeader", BindingFlags.SetProperty, null, objPageSetup, new object[] { rightText });
            }
            objPageSetup = null;
        }

        /// <summary>
        /// 设置页脚。
        /// </summary>
        /// <param name="leftText">左侧内容。</param>
        /// <param name="centerText">中间内容。</param>
        /// <param name="rightText">右侧内容。</param>
        public void SetPageFooter(string leftText, string centerText, string rightText)
        {
            object objPageSetup = this.currentWorksheet.GetType().InvokeMember("PageSetup", BindingFlags.GetProperty,
                null, this.currentWorksheet, null);
            // Same rule as the header: null leaves a section as it is, an empty string clears it.
            if (leftText != null)
            {
                objPageSetup.GetType().InvokeMember("LeftFooter", BindingFlags.SetProperty, null, objPageSetup, new object[] { leftText });
            }
            if (centerText != null)
            {
                objPageSetup.GetType().InvokeMember("CenterFooter", BindingFlags.SetProperty, null, objPageSetup, new object[] { centerText });
            }
            if (rightText != null)
            {
                objPageSetup.GetType().InvokeMember("RightFooter", BindingFlags.SetProperty, null, objPageSetup, new object[] { rightText });
            }
            objPageSetup = null;
        }

        /// <summary>
        /// 将DataTable数据填充到工作表中。
        /// </summary>
        /// <param name="rowNum">行序号。</param>
        /// <param name="colNum">列序号。</param>
        /// <param name="dt">DataTable数据。</param>
        /// <param name="isFillHead">是否填充列名到工作表。</param>
        public void SetDataTable(int rowNum, int colNum, DataTable dt, bool isFillHead)
        {
            // With isFillHead the column captions take the first row and the data starts one row
            // lower; for example, rowNum 2 and colNum 3 with 4 rows and 2 columns put captions in
            // C2:D2 and data in C3:D6.
            if (isFillHead)
            {
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    this.SetCellValue(rowNum, colNum + j, dt.Columns[j].Caption);
                }
            }
            // Each cell costs its own COM call through SetCellValue, so time grows with rows times
            // columns; field values, DBNull included, are passed through without conversion.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    if (isFillHead)
                    {
                        this.SetCellValue(rowNum + i + 1, colNum + j, dt.Rows[i][j]);
                    }
                    else
                    {
                        this.SetCellValue(rowNum + i, colNum + j, dt.Rows[i][j]);
                    }
                }
            }
        }

        /// <summary>
        /// 将DataTable数据填充到工作表中。
        /// </summary>
        /// <param name="cellName">单元格名称(例如D5)。</param>
        /// <param name="dt">DataTable数据。</param>
        /// <param name="isFillHead">是否填充列名到工作表。</param>
        public void SetDataTable(string cellName, DataTable dt, bool isFillHead)
        {
            int rowNum = 0;
            int colNum = 0;
            if (TryGetCellRowColNum(cellName, out rowNum, out colNum))
            {
                this.SetDataTable(rowNum, colNum, dt, isFillHead);
            }
            else
            {
                throw new SoftException("单元格名称参数cellName的值 {0} 格式不正确。", cellName);
            }
        }

        /// <summary>
        /// 在指定单元格区域生成图表。
        /// </summary>
        /// <param name="chartIndex">图表序号，从1开始。</param>
        /// <param name="cellName1">单元格名称(例如D5)。</param>
        /// <param name="cellName2">单元格名称(例如D5)。</param>
        public void SetChart(int chartIndex, string cellName1, string cellName2)
        {
            // The chart is looked up, not created: ChartObjects with Type.Missing returns the
            // sheet's chart collection and Item picks the 1-based chartIndex.
            object rangeDatas = this.currentWorksheet.GetType().InvokeMember("Range", BindingFlags.GetProperty,
                null, this.currentWorksheet, new object[] { cellName1, cellName2 });
            object charts = this.currentWorksheet.GetType().InvokeMember("ChartObjects", BindingFlags.InvokeMethod,
                null, this.currentWorksheet, new object[] { Type.Missing });
            object chart = null;
            try
            {
                chart = charts.GetType().InvokeMember("Item", BindingFlags.InvokeMethod,
                    null, charts, new object[] { chartIndex });
            }
            catch
            {
                // An index with no chart makes Item throw; the exception is swallowed and chart
                // stays null.
                charts = null;
            }
            // With no such chart the method returns quietly and the sheet is left as it was.
            if (chart == null)
            {
                //图表不存在
                charts = null;
                rangeDatas = null;
                return;
            }
            object cChart = chart.GetType().InvokeMember("Chart", BindingFlags.GetProperty,
                null, chart, null);
            // SetSourceData points the existing chart at the range; its type and formatting stay
            // as they were.
            cChart.GetType().InvokeMember("SetSourceData", BindingFlags.InvokeMethod,
                null, cChart, new object[] { rangeDatas, Type.Missing });
            cChart = null;
            chart = null;
            charts = null;
            rangeDatas = null;
        }

        /// <summary>
        /// 在单元格区域生成图表。
        /// </summary>
        /// <param name="cellName1">单元格名称(例如D5)。</param>
        /// <param name="cellName2">单元格名称(例如D5)。</param>
        public void SetChart(string cellName1, string cellName2)
        {
            // Targets the first chart on the sheet.
            this.SetChart(1, cellName1, cellName2);
        }

        /// <summary>
        /// 设置DataTable数据并创建图表。
        /// </summary>
        /// <param name="chartIndex">图表序号，从1开始。</param>
        /// <param name="rowNum">行序号。</param>
        /// <param name="colNum">列序号。</param>
        /// <param name="dt">DataTable数据。</param>
        /// <param name="isFillHead">是否填充列名到工作表。</param>
        public void SetChart(int chartIndex, int rowNum, int colNum, DataTable dt, bool isFillHead)
        {
            this.SetDataTable(rowNum, colNum, dt, isFillHead);
            // The chart gets the block the data was just written to. Example: rowNum 2, colNum 3,
            // 4 rows and 2 columns with isFillHead give C2 to D6, without headers C2 to D5. With
            // no rows and no header the end row is rowNum - 1, which GetCellName rejects when
            // rowNum is 1.
            this.SetChart(chartIndex, GetCellName(rowNum, colNum), 
                GetCellName(isFillHead ? rowNum + dt.Rows.Count : rowNum + dt.Rows.Count - 1,
                    colNum + dt.Columns.Count - 1));
        }

        /// <summary>
        /// 设置DataTable数据并创建图表。
        /// </summary>
        /// <param name="rowNum">行序号。</param>
        /// <param name="colNum">列序号。</param>
        /// <param name="dt">DataTable数据。</param>
        /// <param name="isFillHead">是否填充列名到工作表。</param>
        public void SetChart(int rowNum, int colNum, DataTable dt, bool isFillHead)
        {
            this.SetChart(1, rowNum, colNum, dt, isFillHead);
        }

        /// <summary>
        /// 设置DataTable数据并创建图表。
        /// </summary>
        /// <param name="chartIndex">图表序号，从1开始。</param>
        /// <param name="cellName">单元格名称(例如D5)。</param>
        /// <param name="dt">DataTable数据。</param>
        /// <param name="isFillHead">是否填充列名到工作表。</param>
        public void SetChart(int chartIndex, string cellName, DataTable dt, bool isFillHead)
        {
            int rowNum = 0;
            int colNum = 0;
            if (TryGetCellRowColNum(cellName, out rowNum, out colNum))
            {
                this.SetChart(chartIndex, rowNum, colNum, dt, isFillHead);
            }
            else
            {
                throw new SoftException("单元格名称参数cellName的值 {0} 格式不正确。", cellName);
            }
        }

        /// <summary>
        /// 设置DataTable数据并创建图表。
        /// </summary>
        /// <param name="cellName">单元格名称(例如D5)。</param>
        /// <param name="dt">DataTable数据。</param>
        /// <param name="isFillHead">是否填充列名到工作表。</param>
        public void SetChart(string cellName, DataTable dt, bool isFillHead)
        {
            this.SetChart(1, cellName, dt, isFillHead);
        }

        public void Dispose()
        {
            // Disposing only closes, so a broker in a using block quits Excel at the end of the
            // block and unsaved edits are lost.
            this.Close();
        }
    }
}
