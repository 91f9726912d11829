using System;
using System.Collections;
using System.Linq;
using System.Globalization;



namespace BRDExporter
{
	/// <summary>
	///  Синтаксическая будка, переводчик форматов.
	/// </summary>
	public class IDFTranslator
	{
		public IDFTranslator(string fBoard, string fLibrary) //работа с 2 файлами
		{
			// The parse cursor starts at the board text. Use SetLibrary to switch to the library
			// text.
			m_fStream = fBoard;
			m_fBoard = fBoard;  // рабочая область, /размещения всех примитивов.
			m_fLibrary = fLibrary; // - библиотека /это типы невключенных примитивов, которые использует плата. 
			// The number format is created lazily on the first call to String2Double.
			m_culture = null;
			m_nPos = 0;

		}

		public virtual string Stream
		{
			get { return m_fStream; }
		}

		public virtual string Board
		{
			get { return m_fBoard; }
		}

		public virtual string Library
		{
			get { return m_fLibrary; }
		}




		/// <summary>
		///  Установка потока разбора в состояние - разбираем плату, а не сервисную библиотеку подключения.
		/// </summary>
		public virtual bool SetBoard()
		{
			// Switching to a null board is refused and leaves the current text selected. The
			// cursor is not reset, so each Get method must set its own start position.
			if (m_fBoard == null) return false;
			m_fStream = m_fBoard;
			return true;
		}


		/// <summary>
		///  Установка потока разбора в состояние - разбираем файл сервисной библиотеки подключения.
		/// </summary>
		public virtual bool SetLibrary()
		{
			// Switching to a null library is refused. The cursor m_nPos keeps its old value, and
			// this is harmless only because the Get methods position it themselves before reading.
			if (m_fLibrary == null) return false;
			m_fStream = m_fLibrary;
			return true;
		}


        /// <summary>
        /// преобразит тэг в enum
        /// </summary>
        /// <param name="elementOwner"></param>
        /// <returns></returns>
        public ElementOwner GetElementOwner(string elementOwner)
        {
            ElementOwner Result = ElementOwner.NULL;
            switch (elementOwner)
            {
                case "MCAD":
                    Result = ElementOwner.Mechanical;
                    break;
                case "ECAD":
                    Result = ElementOwner.Electrical;
                    break;
                case "UNOWNED":
                    Result = ElementOwner.Unowned;
                    break;
                default:
                    // Any tag other than the three known owners maps to Wrong_Owner. NULL is never
                    // returned.
                    Result = ElementOwner.Wrong_Owner;
                    break;
            }

            return Result;
        }

        /// <summary>
        /// для обработки Тэга-заголовока
        /// </summary>
        /// <param name="idfh"></param>
        /// <returns></returns>
        public virtual bool GetHeader(out IDFHeader idfh)
        {
            idfh = new IDFHeader();

            int nPosition;
            int res;
            string sWrd;

            // The header section is looked up from the start of the text, so the first ".HEADER"
            // occurrence wins, whatever the cursor position was before.
            nPosition = FindWordPosition(".HEADER", true);
            if (nPosition == -1) // нет секции.
                return (false);

            m_nPos = nPosition;

            //смена строка - далее должно содержаться нужное.
            if (FindNextString() == -1)
                return (false);

            res = FindNextWord(out sWrd);
            // Both conditions cannot hold at once, so this test never fails. An empty first header
            // line passes through with a null word and ends in WRONG_FORMAT.
            if (res == (int)IDFResults.EndOfFile &&
                    res == (int)IDFResults.EndOfString
                    )
                return (false);

            if (sWrd == "BOARD_FILE")
                idfh.FileType = FileTypes.BOARD_FILE;
            else if (sWrd == "PANEL_FILE")
                idfh.FileType = FileTypes.PANEL_FILE;
            else if (sWrd == "LIBRARY_FILE")
                idfh.FileType = FileTypes.LIBRARY_FILE;
            else
            {
                // An unknown file type stops the header parse. FileType is still set, so a caller
                // can tell this failure apart from a missing section.
                idfh.FileType = FileTypes.WRONG_FORMAT;
                return (false);
            }

            res = FindNextWord(out sWrd);
            if (res == (int)IDFResults.EndOfFile ||
                    res == (int)IDFResults.EndOfString                  // проверим наличия слова в строке на пустые заметки
                )
                return (false);
            idfh.IDFVersion = String2Double(sWrd);

            res = FindNextWord(out sWrd);
            if (res == (int)IDFResults.EndOfFile ||
                    res == (int)IDFResults.EndOfString                  // проверим наличия слова в строке на пустые заметки
                )
                return (false);
            idfh.SourceSystem = sWrd;

            res = FindNextWord(out sWrd);
            if (res == (int)IDFResults.EndOfFile ||
                    res == (int)IDFResults.EndOfString                  // проверим наличия слова в строке на пустые заметки
                )
                return (false);
            idfh.Date = sWrd;

            res = FindNextWord(out sWrd);
            if (res == (int)IDFResults.EndOfFile ||
                    res == (int)IDFResults.EndOfString                  // проверим наличия слова в строке на пустые заметки
                )
                return (false);
            // int.Parse throws on non-numeric text here, instead of returning false like the other
            // fields.
            idfh.Version = int.Parse(sWrd);

            //далее должно содержаться нужное.
            res = FindNextString();
            if (res == (int)IDFResults.EndOfFile)
                return (false);

            //пропустим первую и последнюю кавычку
            res = FindNextWord(out sWrd);
            if (res == (int)IDFResults.EndOfFile ||
                    res == (int)IDFResults.EndOfString                  // проверим наличия слова в строке на пустые заметки
                )
                return (false);
            idfh.Name = sWrd;

            res = FindNextWord(out sWrd);
            if (res == (int)IDFResults.EndOfFile ||
                    res == (int)IDFResults.EndOfString                  // проверим наличия слова в строке на пустые заметки
                )
                return (false);
            // Any unit other than MM or THOU becomes Unknown, and no conversion is applied here to
            // any of the coordinates.
            if (sWrd == "MM")
                idfh.Units = UnitsDefenition.Millimeters;
            else if (sWrd == "THOU")
                idfh.Units = UnitsDefenition.Mills;
            else
                idfh.Units = UnitsDefenition.Unknown;

            //далее должно содержаться нужное.
            res = FindNextString();
            if (res == (int)IDFResults.EndOfFile)
                return (false);

            return (true);

        }




        /// <summary>
        /// получить очертания платы
        /// </summary>
        /// <param name="idfh"></param>
        /// <param name="idfo"></param>
        /// <returns></returns>
        public virtual bool GetOutline(IDFHeader idfh, out IDFBoardOutline idfo)
        {

            idfo = new IDFBoardOutline();
            int nPosition;


            // The header's file type decides which outline section is searched. Library files and
            // unknown types return false.
            if (idfh.FileType == FileTypes.BOARD_FILE)
                nPosition = FindWordPosition(".BOARD_OUTLINE", true);
            else if (idfh.FileType == FileTypes.PANEL_FILE)
                nPosition = FindWordPosition(".PANEL_OUTLINE", true);
            else
                return (false);

            if (nPosition == -1)
                return (false);

            m_nPos = nPosition;

            int res;
            string sWrd;

            //Уточнить, владелца описания. 
            res = FindNextWord(out sWrd);
            // The first word read is the section tag itself, so the second word is the owner.
            res = FindNextWord(out sWrd);
            if (res == (int)IDFResults.EndOfFile)
                return (false);
            idfo.Owner = GetElementOwner(sWrd);

            //далее должно содержаться нужное.
            res = FindNextString();
            if (res == (int)IDFResults.EndOfFile)
                return (false);

            //есть - получим толщину платы
            res = FindNextWord(out sWrd);
            if (res == (int)IDFResults.EndOfFile)
                return (false);
            // An unparsable thickness becomes 0.0, because String2Double never fails.
            idfo.Thickness = String2Double(sWrd);

            //далее должно содержаться нужное.
            res = FindNextString();
            if (res == (int)IDFResults.EndOfFile)
                return (false);

            //Обход внешнего очертания
            IDFOutlineNode[] nodesArr;
            // Each outline section is read up to its own end tag.
            if (GetGeometryData(res, idfh.FileType == FileTypes.PANEL_FILE ? ".END_PANEL_OUTLINE" : ".END_BOARD_OUTLINE", out nodesArr))
            {
                
                idfo.Nodes = nodesArr;
            }
            else
                return (false);


            return (true);
        }

        public Placement GetPlacementType(string placeType)
        {
            // Unknown placement tags fall back to ALL instead of being rejected.
            Placement Result = Placement.ALL;
            switch (placeType)
            {
                case "ALL":
                    Result = Placement.ALL;
                    break;
                case "BOTH":
                    Result = Placement.BOTH;
                    break;
                case "TOP":
                    Result = Placement.TOP;
                    break;
                case "BOTTOM":
                    Result = Placement.BOTTOM;
                    break;
                case "INNER":
                    Result = Placement.INNER;
                    break;
                default:
                    break;
            }

            return Result;

        }

        /// <summary>
        /// startLineIndex is only the initial value of the loop variable and is overwritten before
        /// it is tested. Parsing always continues from the cursor m_nPos.
        /// </summary>
        public bool GetGeometryData(int startLineIndex,string endTagName, out IDFOutlineNode[] nodes)
        {
            nodes = null;
            int res = startLineIndex;
            string sWrd;
            ArrayList nodesArr = new ArrayList();
            do
            {

                IDFOutlineNode nodePoint= new IDFOutlineNode();
                //смена строка - далее должно содержаться нужное
                res = FindNextWord(out sWrd);
                
                // The end tag is checked before the EndOfFile test, and nodes is set only on this
                // path. An outline with no points yields an empty array and true.
                if (sWrd == endTagName)
                {
                    nodes = (IDFOutlineNode[])nodesArr.ToArray(typeof(IDFOutlineNode));
                    return (true);
                }
                if (res == (int)IDFResults.EndOfFile)
                {
                    return false;
                }
                if (res == (int)IDFResults.EndOfString) // проверим наличия слова в строке на пустые заметки 
                {
                    return (false);
                }
                //Индекс метки.
                nodePoint.LoopLabel = int.Parse(sWrd);

                res = FindNextWord(out sWrd);
                if (res == (int)IDFResults.EndOfFile ||
                        res == (int)IDFResults.EndOfString                  // проверим наличия слова в строке на пустые заметки
                    )
                    return (false);
                nodePoint.x = String2Double(sWrd);

                res = FindNextWord(out sWrd);
                if (res == (int)IDFResults.EndOfFile ||
                        res == (int)IDFResults.EndOfString                  // проверим наличия слова в строке на пустые заметки
                    )
                    return (false);
                nodePoint.y = String2Double(sWrd);

                res = FindNextWord(out sWrd);
                if (res == (int)IDFResults.EndOfFile)
                    return (false);
                // A missing angle at the end of the line still parses as 0.0. Only EndOfFile is
                // rejected here.
                nodePoint.IncludeAngle = String2Double(sWrd);
                nodesArr.Add(nodePoint);

                //В строке - все распознано - переход к следующей
                res = FindNextString();

            }
            while (res != (int)IDFResults.EndOfFile);

            return (false);

        }


        /// <summary>
        /// получить запрещенные для элементов места на плате
        /// </summary>
        /// <param name="idfh"></param>
        /// <param name="idfo"></param>
        /// <returns></returns>
        public bool GetPlaceKeepout(IDFHeader idfh, out IDFPlaceKeepout idfo)
        {
            idfo = new IDFPlaceKeepout();
            int nPosition;
            // Keepouts are read only from board files. Panel and library files return false.
            if (idfh.FileType == FileTypes.BOARD_FILE)
                nPosition = FindWordPosition(".PLACE_KEEPOUT", true);
            else
                return (false);

            if (nPosition == -1)
                return (false);

            m_nPos = nPosition;

            int res;
            string sWrd;

            //Уточнить, владелца описания.
            res = FindNextWord(out sWrd);
            // After the section tag comes the owner, and placement and height come on the next
            // line. This follows the same order as the outline header.
            res = FindNextWord(out sWrd);
            if (res == (int)IDFResults.EndOfFile)
                return (false);
            idfo.Owner = GetElementOwner(sWrd);

            //далее должно содержаться нужное.
            res = FindNextString();
            if (res == (int)IDFResults.EndOfFile)
                return (false);

            //расположение
            res = FindNextWord(out sWrd);
            if (res == (int)IDFResults.EndOfFile)
                return (false);
            idfo.Placement = GetPlacementType(sWrd);

            //есть - получим толщину
            res = FindNextWord(out sWrd);
            if (res == (int)IDFResults.EndOfFile)
                return (false);
            idfo.Thickness = String2Double(sWrd);

            //далее должно содержаться нужное.
            res = FindNextString();
            if (res == (int)IDFResults.EndOfFile)
                return (false);

            //Обход внешнего очертания
            IDFOutlineNode[] nodesArr;
            if (GetGeometryData(res, ".END_PLACE_KEEPOUT", out nodesArr))
            {

                idfo.Nodes = nodesArr;
            }
            else
                return (false);


            return (true);
        }

        public virtual bool GetRouteOutline(IDFHeader idfh, out IDFRouteOutline idfo)
        {

            idfo = new IDFRouteOutline();
            int nPosition;


            if (idfh.FileType == FileTypes.BOARD_FILE)
                nPosition = FindWordPosition(".ROUTE_OUTLINE", true);
            else
                return (false);

            if (nPosition == -1)
                return (false);

            m_nPos = nPosition;

            int res;
            string sWrd;

            //Уточнить, владелца описания.
            res = FindNextWord(out sWrd);
            // After the section tag comes the owner, and the routing layer comes on the next line,
            // as in the keep-out header.
            res = FindNextWord(out sWrd);
            if (res == (int)IDFResults.EndOfFile)
                return (false);
            idfo.Owner = GetElementOwner(sWrd);

            //далее должно содержаться нужное.
            res = FindNextString();
            if (res == (int)IDFResults.EndOfFile)
                return (false);

            //расположение
            res = FindNextWord(out sWrd);
            if (res == (int)IDFResults.EndOfFile)
                return (false);
            idfo.RoutePlacement = GetPlacementType(sWrd);

            //далее должно содержаться нужное.
            res = FindNextString();
            if (res == (int)IDFResults.EndOfFile)
                return (false);

            //Обход внешнего очертания
            IDFOutlineNode[] nodesArr;
            if (GetGeometryData(res, ".END_ROUTE_OUTLINE", out nodesArr))
            {

                idfo.Nodes = nodesArr;
            }
            else
                return (false);


            return (true);
        }

        public virtual bool GetDrilledHoles(IDFHeader idfh, out IDFDrilledHoles idfdh)
        {
            int nPosition;
            int res;
            string sWrd;
            ArrayList nodesArr = new ArrayList();

            idfdh = new IDFDrilledHoles();
            // Holes are searched from the start regardless of the file type, so the idfh argument
            // is not used.
            nPosition = FindWordPosition(".DRILLED_HOLES", true);
            if (nPosition == -1)
                return (false);
            m_nPos = nPosition;

            //смена строка - далее должно содержаться нужное.
            res = FindNextString();
            if (res == (int)IDFResults.EndOfFile)
                return (false);


            do
            {

                IDFDrilledHoleNode holePoint = new IDFDrilledHoleNode();
                //смена строка - далее должно содержаться нужное

                res = FindNextWord(out sWrd);
                if (sWrd == ".END_DRILLED_HOLES")
                {
                    idfdh.Nodes = (IDFDrilledHoleNode[])nodesArr.ToArray(typeof(IDFDrilledHoleNode));
                    return true;
                }
                if (res == (int)IDFResults.EndOfFile ||
                    res == (int)IDFResults.EndOfString // проверим наличия слова в строке на пустые заметки 
                    )
                    return (false);
                
                holePoint.Diameter = String2Double(sWrd);

                res = FindNextWord(out sWrd);
                if (res == (int)IDFResults.EndOfFile ||
                    res == (int)IDFResults.EndOfString // проверим наличия слова в строке на пустые заметки 
                )
                    return (false);
                
                holePoint.x = String2Double(sWrd);

                res = FindNextWord(out sWrd);
                if (res == (int)IDFResults.EndOfFile ||
                    res == (int)IDFResults.EndOfString // проверим наличия слова в строке на пустые заметки 
                    )
                    return (false);
                
                holePoint.y = String2Double(sWrd);

                res = FindNextWord(out sWrd);
                if (res == (int)IDFResults.EndOfFile ||
                    res == (int)IDFResults.EndOfString // проверим наличия слова в строке на пустые заметки 
                )
                    return (false);

                //тип отверстия
                if (sWrd == "PTH")
                    holePoint.PlatingStyle = PlatingStyle.PlatedThroughHole;
                else if (sWrd == "NPTH")
                    holePoint.PlatingStyle = PlatingStyle.NonPlatedThroughHole;
                else
                    holePoint.PlatingStyle = PlatingStyle.Unknown;

                res = FindNextWord(out sWrd);
                if (res == (int)IDFResults.EndOfFile ||
                    res == (int)IDFResults.EndOfString // проверим наличия слова в строке на пустые заметки 
                )
                    return (false);
                //определяем связанную деталь
                if (sWrd == "BOARD")
                    holePoint.AssociatedPart = AssociatedPart.Board;
                else if (sWrd == "NOREFDES")
                    holePoint.AssociatedPart = AssociatedPart.NonElectrical;
                else if (sWrd == "PANEL")
                    holePoint.AssociatedPart = AssociatedPart.Panel;
                else
                {
                    // Any word other than the three fixed tags is kept as a reference designator
                    // string.
                    holePoint.AssociatedPart = AssociatedPart.Reference;
                    holePoint.ReferenceAssociatedPart = sWrd;
                }

                res = FindNextWord(out sWrd);
                if (res == (int)IDFResults.EndOfFile ||
                    res == (int)IDFResults.EndOfString // проверим наличия слова в строке на пустые заметки 
                )
                    return (false);
                //определяем тип отверстия
                if (sWrd == "PIN")
                    holePoint.HoleType = HoleType.Pin;
                else if (sWrd == "VIA")
                    holePoint.HoleType = HoleType.Via;
                else if (sWrd == "MTG")
                    holePoint.HoleType = HoleType.Mounting;
                else if (sWrd == "TOOL")
                    holePoint.HoleType = HoleType.Tooling;
                else
                {
                    // Unrecognised hole types are kept verbatim in UserHoleType.
                    holePoint.HoleType = HoleType.UserDefined;
                    holePoint.UserHoleType = sWrd;
                }

                res = FindNextWord(out sWrd);
                if (res == (int)IDFResults.EndOfFile)
                    return (false);
                //определяем владельца
                if (sWrd == "MCAD")
                    holePoint.Owner = ElementOwner.Mechanical;
                else if (sWrd == "ECAD")
                    holePoint.Owner = ElementOwner.Electrical;
                else if (sWrd == "UNOWNED")
                    holePoint.Owner = ElementOwner.Unowned;
                else
                    holePoint.Owner = ElementOwner.Wrong_Owner;

                nodesArr.Add(holePoint);

                //В строке - все распознано - переход к следующей
                res = FindNextString();

            }
            while (res != (int)IDFResults.EndOfFile);

            return false;
        }

        /// <summary>
        /// Особенность 1:
        ///  секция Placement должна содержаться в IDF-файле, если такой секции не обнаруженно - выход с ошибкой.
        /// Особенность 2:
        ///  Формат записи размещения - в ниже указанном примере
        ///  .PLACEMENT
        ///	HFSSOP24PSOR	METER1	BOARD	5.550	11.300	0.0	TOP	PLACED
        ///	;
        ///
        /// Имя детали (PART_NUMBER) приводится к допустимому имени файла.
        /// </summary>
        /// <param name="idfh"></param>
        /// <param name="idfp"></param>
        /// <returns></returns>
        public bool GetPlacement(IDFHeader idfh, out IDFPlacement idfp)
        {
            int nPosition;
            int res;
            string sWrd;
            ArrayList nodesArr = new ArrayList();
            idfp = new IDFPlacement();
            nPosition = FindWordPosition(".PLACEMENT", true);
            if (nPosition == -1)
                return (false);
            m_nPos = nPosition;
            res = FindNextString();
            if (res == (int)IDFResults.EndOfFile)
                return (false);

            //секция обработки описательной информации о Placement
            do
            {

                IDFPlacementNode placePoint = new IDFPlacementNode();
                //смена строка - далее должно содержаться нужное
                res = FindNextWord(out sWrd);
                if (sWrd == ".END_PLACEMENT")
                {
                    idfp.Nodes = (IDFPlacementNode[])nodesArr.ToArray(typeof(IDFPlacementNode));
                    return (true);
                }
                if (res == (int)IDFResults.EndOfFile)
                {
                    return false;
                }
                if (res == (int)IDFResults.EndOfString) // проверим наличия слова в строке на пустые заметки 
                {
                    return (false);
                }

                //PACKAGE_NAME
                placePoint.PackageName = sWrd;

                //PART_NUMBER, позиция
                res = FindNextWord(out sWrd);
                if (res == (int)IDFResults.EndOfFile ||
                        res == (int)IDFResults.EndOfString                  // проверим наличия слова в строке на пустые заметки
                    )
                    return (false);

                string sPartNumber;
                // The part number is sanitised so that it can be used as a body file name.
                // Placement and electrical entries are then matched by this cleaned name.
                PrepareFileName(sWrd, out sPartNumber);
                placePoint.PartNumber = sPartNumber;

                res = FindNextWord(out sWrd);
                if (res == (int)IDFResults.EndOfFile)
                    return (false);

                //задаем Reference Designator 
                if (sWrd == "BOARD")
                    placePoint.Reference = ReferenceDesignator.Board;
                else if (sWrd == "NOREFDES")
                    placePoint.Reference = ReferenceDesignator.Mechanical;
                else
                {
                    // Any designator other than BOARD or NOREFDES is stored as its literal text.
                    placePoint.Reference = ReferenceDesignator.Reference;
                    placePoint.UserReference = sWrd;
                }


                //далее должно содержаться нужное.
                res = FindNextString();
                if (res == (int)IDFResults.EndOfFile)
                    return (false);

                //ХОРОШАЯ ВОЗМОЖНОСТЬ, || MOUNTING_OFFSET ||||||||||  для IDF более 3
                res = FindNextWord(out sWrd);
                if (res == (int)IDFResults.EndOfFile ||
                        res == (int)IDFResults.EndOfString                  // проверим наличия слова в строке на пустые заметки
                    )
                    return (false);
                placePoint.x = String2Double(sWrd);

                res = FindNextWord(out sWrd);
                if (res == (int)IDFResults.EndOfFile ||
                        res == (int)IDFResults.EndOfString                  // проверим наличия слова в строке на пустые заметки
                    )
                    return (false);
                placePoint.y = String2Double(sWrd);

                placePoint.MountingOffset = 0.0f;
                // Version numbers above 2.5 carry an extra mounting offset word between y and the
                // rotation. Older files have no such word, and the offset stays 0.
                if (idfh.IDFVersion > 2.5)
                {
                    res = FindNextWord(out sWrd);
                    if (res == (int)IDFResults.EndOfFile ||
                            res == (int)IDFResults.EndOfString                  // проверим наличия слова в строке на пустые заметки
                        )
                        return (false);
                    placePoint.MountingOffset = String2Double(sWrd);
                }

                res = FindNextWord(out sWrd);
                if (res == (int)IDFResults.EndOfFile ||
                        res == (int)IDFResults.EndOfString                  // проверим наличия слова в строке на пустые заметки
                    )
                    return (false);
                placePoint.RotationAngle = String2Double(sWrd);


 
                res = FindNextWord(out sWrd);
                if (res == (int)IDFResults.EndOfFile ||
                    res == (int)IDFResults.EndOfString // проверим наличия слова в строке на пустые заметки 
                )
                    return (false);
                //определяем сторону платы, на которой размещают элементы
                if (sWrd == "TOP")
                    placePoint.BoardSide = BoardSide.Top;
                else if (sWrd == "BOTTOM")
                    placePoint.BoardSide = BoardSide.Bottom;
                else
                    placePoint.BoardSide = BoardSide.Unknown;

                res = FindNextWord(out sWrd);
                if (res == (int)IDFResults.EndOfFile)
                    return (false);
                //определяем статус размещения
                if (sWrd == "PLACED")
                    placePoint.PlacementStatus = PlacementStatus.Placed;
                else if (sWrd == "UNPLACED")
                    placePoint.PlacementStatus = PlacementStatus.Unplaced;
                else if (sWrd == "MCAD")
                    placePoint.PlacementStatus = PlacementStatus.Mechanical;
                else if (sWrd == "ECAD")
                    placePoint.PlacementStatus = PlacementStatus.Electrical;
                else
                    placePoint.PlacementStatus = PlacementStatus.Unknown;

                nodesArr.Add(placePoint);

                //В строке - все распознано - переход к следующей
                res = FindNextString();

            }
            while (res != (int)IDFResults.EndOfFile);

            return false;
        }





        public bool GetElectrical(IDFHeader idfh, out IDFElectrical idfe)
        {

            int nPosition;
            int res;
            string sWrd;
            ArrayList nodesArr = new ArrayList();
            ArrayList nodesArr2 = new ArrayList();
            idfe = new IDFElectrical();
            // Unlike the other sections, the electrical search moves forward from the cursor, so
            // all ".ELECTRICAL" blocks are collected in file order. The cursor is reset to 0 first
            // to make this independent of earlier calls.
            m_nPos = 0;

            while (true)
            {
              
                // The search also matches ".END_ELECTRICAL" from a previous block, but that can
                // never happen, because the inner loop leaves the cursor past it.
                nPosition = FindWordPosition(".ELECTRICAL", false);
                if (nPosition == -1)
                    break;
                m_nPos = nPosition;
                IDFElectricalNode surface = new IDFElectricalNode();


                //смена строка - далее должно содержаться нужное.
                res = FindNextString();
                // Any failure inside a block returns false and drops every block already parsed.
                if (res == (int)IDFResults.EndOfFile)
                    return (false);

                //пропустим первую и последнюю кавычку
                res = FindNextWord(out sWrd);
                if (res == (int)IDFResults.EndOfFile ||
                        res == (int)IDFResults.EndOfString                  // проверим наличия слова в строке на пустые заметки
                    )
                    return (false);
                surface.GeometryName = sWrd;

                res = FindNextWord(out sWrd);
                if (res == (int)IDFResults.EndOfFile ||
                        res == (int)IDFResults.EndOfString                  // проверим наличия слова в строке на пустые заметки
                    )
                    return (false);


                string sPartNumber;
                PrepareFileName(sWrd, out sPartNumber);
                surface.PartNumber = sPartNumber;

                res = FindNextWord(out sWrd);
                if (res == (int)IDFResults.EndOfFile ||
                        res == (int)IDFResults.EndOfString                  // проверим наличия слова в строке на пустые заметки
                    )
                    return (false);
                if (sWrd == "MM")
                    surface.Units = UnitsDefenition.Millimeters;
                else if (sWrd == "THOU")
                    surface.Units = UnitsDefenition.Mills;
                else
                    surface.Units = UnitsDefenition.Unknown;

                res = FindNextWord(out sWrd);
                if (res == (int)IDFResults.EndOfFile)
                    return (false);
                surface.Height = String2Double(sWrd);

                //далее должно содержаться нужное.
                res = FindNextString();
                if (res == (int)IDFResults.EndOfFile)
                    return (false);


                //нужно собрать все очертания electrical в стейт поверхности
                nodesArr2.Clear();
                bool bEndFound = false;


                do
                {
                    IDFOutlineNode nodePoint = new IDFOutlineNode();
                    //смена строка - далее должно содержаться нужное
                    res = FindNextWord(out sWrd);
                    // The block ends only at its end tag. After the break the cursor sits right
                    // after the tag, ready for the next forward search.
                    if (sWrd == ".END_ELECTRICAL")
                    {
                        bEndFound = true;
                        break;
                    }
                    if (res == (int)IDFResults.EndOfFile)
                    {
                        return false;
                    }
                    if (res == (int)IDFResults.EndOfString) // проверим наличия слова в строке на пустые заметки 
                    {
                        return (false);
                    }

                    //Индекс метки.
                    nodePoint.LoopLabel = int.Parse(sWrd);

                    res = FindNextWord(out sWrd);
                    if (res == (int)IDFResults.EndOfFile ||
                            res == (int)IDFResults.EndOfString                  // проверим наличия слова в строке на пустые заметки
                        )
                        return (false);
                    nodePoint.x = String2Double(sWrd);

                    res = FindNextWord(out sWrd);
                    if (res == (int)IDFResults.EndOfFile ||
                            res == (int)IDFResults.EndOfString                  // проверим наличия слова в строке на пустые заметки
                        )
                        return (false);
                    nodePoint.y = String2Double(sWrd);

                    res = FindNextWord(out sWrd);
                    if (res == (int)IDFResults.EndOfFile)
                        return (false);
                    nodePoint.IncludeAngle = String2Double(sWrd);

                    nodesArr2.Add(nodePoint);

                    //В строке - все распознано - переход к следующей
                    res = FindNextString();

                }
                while (res != (int)IDFResults.EndOfFile);

                // If the text runs out without the end tag, the whole electrical parse fails.
                if (!bEndFound)
                    return false;

                surface.Nodes = (IDFOutlineNode[])nodesArr2.ToArray(typeof(IDFOutlineNode));
                nodesArr.Add(surface);
            }


            // A file with no electrical blocks still succeeds, with an empty array.
            idfe.Nodes = (IDFElectricalNode[])nodesArr.ToArray(typeof(IDFElectricalNode));
            return (true);
        }

        /// <summary>
        /// Генератор имен - создает имя файла тела из исходного имени детали IDF-файла,
        /// заменяя недопустимые в имени файла символы на "_".
        /// </summary>
        /// <param name="name"></param>
        /// <param name="sRet"></param>
        protected void PrepareFileName(string name, out string sRet)
        {
            sRet = null;
            // These characters are the ones Windows forbids in file names. Each one becomes '_',
            // so for example "A/B:C" turns into "A_B_C". A null name throws here.
            name = name.Replace("*", "_");
            name = name.Replace("\\", "_");
            name = name.Replace("/", "_");
            name = name.Replace(":", "_");
            name = name.Replace("?", "_");
            name = name.Replace("\"", "_");
            name = name.Replace("<", "_");
            name = name.Replace(">", "_");
            name = name.Replace("|", "_");
            sRet = name;
        }

        /// <summary>
        ///  Возможные возвращаемые значения поиска:
        ///  -1 - конец просмотра
        ///  -2 - конец строки
        /// </summary>
        private enum IDFResults
        {
            /// <summary>
            /// These match the -1 that FindNextString returns, so both kinds of results can be
            /// compared against EndOfFile.
            /// </summary>
            EndOfFile = -1,
            EndOfString = -2
        }

        /// <summary>
        ///  Поиск слова при чтении потока. При чтении слова 
        ///  возвращает последнюю позицию слова и строку.
        ///  При ошибке номер позиции -1.
        /// </summary>
        /// <param name="sRet">
        ///  Слово, размещенное в строке начиная с позиции. 
        ///  В случае, если слово содержит в себе пробелы,
        ///  то оно должно быть обязательно в кавычках, в этом
        ///  случае, кавычки с начала и в конце- не отображаются.
        ///  В остальных случаях предполагается, что слово не может
        ///  содержать порбелы.
        /// </param>
        /// <returns>Номер последней позиции слова в потоке.</returns>
        protected int FindNextWord(out string sRet)
        {


            sRet = null;
            int nBeginPos = m_nPos;
            int nLast; int ic;
            bool bSymbolFlag = false;
            bool bSpaceFlag = false;
            bool bQuoteFlag = false;
            // The cursor m_nPos always points at the last character consumed, never the next one.
            // That is why every read here pre-increments (++m_nPos) before indexing. A cursor at
            // Length - 1 therefore has nothing left to read.
            if (m_nPos >= m_fStream.Length - 1)
                return (int)IDFResults.EndOfFile;

            while (true)
            {
                // A character read from a string can never equal -1. The ic == -1 branch below is
                // never taken, and the end of the text is detected only by the length checks.
                ic = m_fStream[++m_nPos];
                if (ic == -1)
                {
                    sRet = null;
                    return (int)IDFResults.EndOfFile;
                }
                if (ic == ' ')
                {
                    // A space ends the word only after at least one symbol has been read and only
                    // outside quotes. A space inside a quoted word is kept as part of the word.
                    if (bSymbolFlag && !bSpaceFlag)
                        break;

                    // Leading spaces before the word shift nBeginPos forward, so that the later
                    // copy starts at the first symbol. Inside quotes this adjustment is turned
                    // off.
                    if (!bSpaceFlag)
                        ++nBeginPos;
                }
                else
                {
                    if (ic == '"')
                    {
                        // bSpaceFlag is toggled at each quote, so it means "inside quotes".
                        // bQuoteFlag records that the word contained a quote at all, and that
                        // switches the copy below to the form that drops the first and last
                        // character.
                        bSpaceFlag = !bSpaceFlag;
                        bQuoteFlag = true;
                    }

                    if ((ic == '\n') || (ic == '\r'))
                    {
                        if (bSymbolFlag)
                            break;
                        // At a line end with no word read yet, the cursor is moved back to the
                        // start position and EndOfString is returned. The caller then needs
                        // FindNextString to step past the line break.
                        m_nPos = nBeginPos;
                        sRet = null;
                        return (int)IDFResults.EndOfString;
                    }

                    if (m_nPos >= (m_fStream.Length - 1))
                    {
                        if (bSymbolFlag)
                        {
                            // When the word runs up to the final character, the cursor is advanced
                            // one past the end. This makes the copy length below nLast - nBeginPos
                            // - 1 include that last character, just as it would if a delimiter
                            // followed.
                            ++m_nPos;
                            break;
                        }
                        else
                            return ((int)IDFResults.EndOfFile);
                    }
                    bSymbolFlag = true;
                }
            }

            // nLast is the position of the delimiter that ended the word, and it is the value
            // returned. The cursor is rewound to nBeginPos, which sits one position before the
            // word's first character, and the copy then re-reads the word up to, but not
            // including, nLast.
            nLast = m_nPos;
            m_nPos = nBeginPos;
            ic = 0;
            char[] tmp;

            if (!bQuoteFlag)
            {
                // Here is a worked example. Suppose the text is "xx AB " with the cursor at 1. The
                // leading space moves nBeginPos to 2, and the space at index 5 stops the scan, so
                // nLast = 5. The length is then 5 - 2 - 1 = 2, and the copy reads indexes 3 and 4,
                // giving "AB".
                tmp = new char[nLast - nBeginPos - 1];
                for (int i = 0; i < (nLast - nBeginPos - 1); ++i)
                    tmp[i] = m_fStream[++m_nPos];
            }
            else
            {
                // For a quoted word the buffer is two characters shorter. The opening quote is
                // read into ic and discarded, the inner characters are copied, and the closing
                // quote is read and discarded, which leaves the cursor on it. For example, with
                // nBeginPos = 2 and nLast = 7 for "AB" (quote, A, B, quote), the length is 7 - 2 -
                // 3 = 2.
                tmp = new char[nLast - nBeginPos - 3];
                ic = m_fStream[++m_nPos];
                for (int i = 1; i < (nLast - nBeginPos - 2); ++i)
                    tmp[i - 1] = m_fStream[++m_nPos];
                ic = m_fStream[++m_nPos];
            }

            sRet = new String(tmp);
            sRet = sRet.Replace("\"", "");

            // Callers compare the result only against EndOfFile and EndOfString. Any non-negative
            // position counts as a word that was read.
            return (nLast);
        }

        /// <summary>
        ///  Преобразование строки, содержащей дробное число
        ///    к числу. Десятичный разделитель точка.
        /// </summary>
        /// <param name="sData">Строка для преообразования</param>
        /// <returns>Полученное число</returns>
        protected double String2Double(string sData)
        {
            double d = 0.0;

            if (m_culture == null)
            {
                // The numeric format is built once and cached in m_culture. The period is forced
                // as the decimal separator, so parsing does not depend on the culture of the
                // machine it runs on.
                m_culture = new CultureInfo(CultureInfo.InvariantCulture.LCID, true);
                m_culture.NumberFormat.NumberDecimalSeparator = ".";
            }
            // NumberStyles.Any also accepts thousands separators, currency symbols and exponents.
            // If TryParse fails, d is set to 0, so malformed or empty text quietly becomes 0.0
            // instead of raising an error.
            Double.TryParse(sData, NumberStyles.Any, m_culture.NumberFormat, out d);

            return (d);
        }

        /// <summary>
        /// Cлужебная функция - подсчета целочисленной степени из 2-х чисел
        /// </summary>
        protected int AlxIntPow(int n1, int n2)
        {
            int nRet = 1;
            for (int i = 0; i < n2; ++i)
            {
                // There is no overflow check. For n2 <= 0 the result is 1, so for example
                // AlxIntPow(10, 0) is 1 and AlxIntPow(10, 3) is 1000.
                nRet *= n1;
            }
            return (nRet);
        }
        /// <summary>
        /// String2Int
        /// </summary>
        protected int String2Int(string sData)
        {
            char[] c = sData.ToCharArray();
            int iRet = 0;

            for (int i = (c.Length - 1); i >= 0; --i)
            {
                // Each digit is weighted by its distance from the right end. For "42" this gives
                // 2*1 + 4*10 = 42. A sign or any non-digit character is not rejected and adds its
                // character-code offset from '0' instead.
                iRet += ((c[i] - '0') * AlxIntPow(10, c.Length - 1 - i));
            }
            return (iRet);
        }
        /// <summary>
        /// Поиск строки, в которой содержится слово sWord
        /// </summary>
        /// <param name="sWord">Искомое слово</param>
        /// <param name="bFromBegining">true - поиск с начала файла</param>
        /// <returns>Номер позиции или -1, в случае неудачи.</returns>
        protected int FindWordPosition(string sWord, bool bFromBegining)
        {
            if (bFromBegining)
                return (m_fStream.IndexOf(sWord));
            else
                return (m_fStream.IndexOf(sWord, m_nPos));
        }

        /// <summary>
        ///  Функция возвращает позицию первого символа
        ///   следующей строки, если она существует.
        /// </summary>
        /// <returns>
        ///  !=-1 - если поиск удачен.
        ///  ==-1 - если конец файла.
        /// </returns>
        protected int FindNextString()
        {
            int e;
            int nRet; int ic;
            // проверим текущий маркер.
            do
            {
                // The loop advances to the next '\n'. If the end of the text comes first, it
                // returns -1, which equals EndOfFile.
                if (m_nPos >= (m_fStream.Length - 1))
                    return (-1);

                ic = m_fStream[++m_nPos];
                if (ic == -1)
                    return (-1);
            }
            while (ic != '\n');

            nRet = m_nPos;
            // The line break is the last character, so the position just after it is returned
            // while the cursor stays on the '\n'.
            if (m_nPos >= (m_fStream.Length - 1))
                return (nRet + 1);

            e = m_fStream[++m_nPos];
            // If the '\n' is followed by '\r' (the "\n\r" order), the cursor is left on the '\r'
            // and the position after the '\n' is returned. Otherwise the cursor steps back onto
            // the '\n', so the next word read starts at the first character of the new line. For
            // "\r\n" endings the '\r' falls before the '\n' and is skipped inside the loop.
            if (e == '\r')
                return (nRet + 1);

            m_nPos = nRet;
            return (nRet);
        }

        private string m_fStream = null;
        private string m_fBoard = null;
        private string m_fLibrary = null;
        private int m_nPos;
        private CultureInfo m_culture = null;

    };

};
