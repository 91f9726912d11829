/*
 * Builds a 3D board assembly in a T-FLEX document from parsed IDF data. CreatePage must run first:
 * it creates the shared document m_tfDoc and its XOY workplane m_tfWorkPlane, and every later
 * method edits them. The board outline, drilled holes and board name go on that workplane's page.
 * Keepout and route regions get their own offset workplanes and pages. Outline nodes become lines,
 * two-point arcs or circles, then sketch profiles that are extruded. Component fragments are
 * inserted with move, mirror and rotate transforms, and reference labels are extruded as text.
 * Each public step wraps its edits in BeginChanges/EndChanges, reports through the status dialog
 * m_dlg and pumps the message queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRDImport;
using TFlex;
using TFlex.Model;
using TFlex.Model.Model2D;
using TFlex.Model.Model3D;
using TFlex.Model.Model3D.Geometry;

namespace BRDExporter
{
    /// <summary>
    /// Holds one target document between calls, so the public methods act as ordered stages of a
    /// single import rather than standalone utilities.
    /// </summary>
    public class TFConstructor
    {
        /// <summary>
        /// Target assembly document; assigned only by CreatePage, so every other member that
        /// touches it needs CreatePage to have run first.
        /// </summary>
        private Document m_tfDoc;
        /// <summary>
        /// Main XOY workplane made by CreatePage; the board outline, drilled holes, board extrusion
        /// profile, plate name and top-side labels all use it or its page.
        /// </summary>
        private StandardWorkplane m_tfWorkPlane;
        /// <summary>
        /// Board profile and board extrusion made by CompleteOutlineDrawing; they are kept in
        /// fields but are not read again by the code shown here.
        /// </summary>
        private SketchProfile m_tfProfile;
        private ThickenExtrusion m_tfOper;
        /// <summary>
        /// Progress dialog: bIsWork is polled to stop work, OutText shows the current stage and
        /// ProgressBar.Value is stepped once per stage or per item.
        /// </summary>
        private SearchDlg m_dlg;
        private ArrayList pNamesList;
        private ArrayList pDocsList;
        /// <summary>
        /// Shared tolerance for angles, lengths and heights (1e-5). GetLastIndex uses its own local
        /// 1e-6 instead.
        /// </summary>
        private const double eps = 1e-05;

        /// <summary>
        /// Column identifier looked up in every product-structure row by
        /// FillPositionDesignationInProductStructure to write the reference designator.
        /// </summary>
        public static readonly Guid PositionDesignationGuid = new Guid("deedcaff-b291-4084-9ef5-12ab39bf3f53");

        /// <summary>
        ///  Для обеспечения поддержки старых библиотек компонентов deprecated -переменная - связанная со свойством Х текущего фрагмента
        /// </summary>
        private static readonly string legacySymmetryVarName = "legacySymmetry";

        public TFConstructor()
        {
            pNamesList = new ArrayList();
            pDocsList = new ArrayList();
        }

        /// <summary>
        ///  класс, выводящий данные о ходе выполнения работы программы
        /// </summary>
        public SearchDlg StatusDialog
        {
            // Most drawing methods dereference m_dlg without a null check, so this must be set
            // before they are called.
            get { return m_dlg; }
            set { m_dlg = value; }
        }

        /// <summary>
        ///  Первоначальное создание чертежа по умолчанию и формирование рабочей плоскости
        /// </summary>
        public bool CreatePage()
        {
            // An empty or whitespace template setting falls back to Application.NewDocument(true);
            // otherwise the configured 3D assembly prototype is the template.
            string templatePath = Application.Settings.Files.Prototype3DAssemblyName;
            if (!string.IsNullOrWhiteSpace(templatePath))
            {
                m_tfDoc = Application.NewDocument(templatePath);
            }
            else
            {
                m_tfDoc = Application.NewDocument(true);
            }

            // The workplane is created inside a change block so it is committed to the document
            // before any later stage draws on its page.
            m_tfDoc.BeginChanges(Strings.IDS_CreateWorkplane);

            m_tfWorkPlane = new StandardWorkplane(m_tfDoc, StandardWorkplane.StandardType.XOY);

            m_tfDoc.EndChanges();
            return true;
        }

        /// <summary>
        /// Получить расстояние между соседними точками
        /// </summary>
        /// <param name="firstNode">Первая точка</param>
        /// <param name="secondNode">Вторая точка</param>
        /// <param name="scale">Величина шкалы мм или дюймы в метрах</param>
        private double GetDistance(IDFOutlineNode firstNode, IDFOutlineNode secondNode, double scale)
        {
            // Both nodes are scaled before the difference is taken; for example scale 0.0254 with
            // nodes (0,0) and (100,0) gives 2.54.
            double x1 = scale * firstNode.x;
            double y1 = scale * firstNode.y;
            double x2 = scale * secondNode.x;
            double y2 = scale * secondNode.y;

            return GetDistanceValue(x1, y1, x2, y2);
        }

        /// <summary>
        /// Получить расстояние между соседними точками
        /// </summary>
        /// <param name="firstNode">Первая точка</param>
        /// <param name="secondNode">Вторая точка</param>
        /// <param name="scale">Величина шкалы мм или дюймы в метрах</param>
        private double GetDistance(FreeNode firstNode, FreeNode secondNode, double scale)
        {
            // FreeNode coordinates are parameters, so their current numeric values are read;
            // DrawContours passes scale 1 because these nodes are already scaled.
            double x1 = scale * firstNode.X.Value;
            double y1 = scale * firstNode.Y.Value;
            double x2 = scale * secondNode.X.Value;
            double y2 = scale * secondNode.Y.Value;

            return GetDistanceValue(x1, y1, x2, y2);
        }

        /// <summary>
        /// Plain Euclidean distance, sqrt(dx²+dy²), written with Math.Pow; (0,0) to (3,4) gives 5.
        /// </summary>
        private double GetDistanceValue(double x1, double y1, double x2, double y2)
        {
            return Math.Pow(Math.Pow(x1 - x2, 2) + Math.Pow(y1 - y2, 2), 0.5);
        }

        /// <summary>
        /// Fixed factor 0.001. DrawContours applies it before comparing with eps, which makes the
        /// effective threshold 0.01 in the scaled units.
        /// </summary>
        private double ConvertMmToMeter(double value)
        {
            double metersPerMillimeter = 0.001;
            return value * metersPerMillimeter;
        }

        /// <summary>
        /// Получить индекс ближайшего не совпадающеготочка с индексом первой точки не учитывая индекса последней точки
        /// </summary>
        /// <param name="nodes"> Массив точек</param>
        /// <param name="indexFistNode">Индекс первой точки</param>
        /// <param name="indexSecondNode">Индекс следующей точки</param>
        /// <param name="scale">Масштабный коэффициент</param>
        /// <returns>Искомый индекс</returns>
        private int GetLastIndex(IDFOutlineNode[] nodes, int indexFistNode, int indexSecondNode, double scale)
        {
            // Local tolerance that hides the class-level eps; after ConvertMmToMeter the two nodes
            // count as one point when their scaled distance is below 0.001.
            double eps = 1.0E-6;

            // Returns the second index when the two nodes coincide within tolerance, else -1, so a
            // caller can step over repeated points.
            double distance = GetDistance(nodes[indexFistNode], nodes[indexSecondNode], scale);
            if (ConvertMmToMeter(distance) < eps)
                return indexSecondNode;

            return -1;
        }

        /// <summary>
        /// Поиск следующего значимого индекса
        /// </summary>
        /// <param name="nodes">Массив всех точек</param>
        /// <param name="iFirstPoint">Индекс первой точки</param>
        /// <param name="iSecondPoint">Индекс второй точки</param>
        /// <param name="scale">Масштабный коэффициент</param>
        private int FindNextIndex(IDFOutlineNode[] nodes, int iFirstPoint, int iSecondPoint, double scale)
        {
            // Recursively skips a run of coincident nodes and returns the index of the last one in
            // the run. For non-coincident neighbours it returns iFirstPoint unchanged.
            int lastIndex = GetLastIndex(nodes, iFirstPoint, iSecondPoint, scale);
            if (lastIndex == -1)
                return iFirstPoint;

            // The first argument is evaluated before the pre-increment, so the call compares k
            // with k+1. Example: nodes 4 and 5 coincide, 6 differs: (4,5) gives 5, then (5,6)
            // gives -1, so 5 is returned. The recursion has no bounds check against nodes.Length.
            return FindNextIndex(nodes, lastIndex, ++lastIndex, scale);
        }

        //Создание контуров
        private bool DrawContours(IDFHeader idfh, IDFOutlineNode[] nodes, Workplane workplane)
        {
            // Turns one IDF node list into 2D outline objects on the given workplane's page. A
            // return of true also covers the cancelled case, so the result does not tell whether
            // anything was drawn. nodes must hold at least one element because nodes[0] is read.
            if (!m_dlg.bIsWork)
                return true;//Если нажали отмену
            // nodeStart is the first point of the current contour and is reused as the closing
            // point. nodeStartTmp and nodeEnd are the two ends of the segment being built.
            FreeNode nodeStart = null;
            FreeNode nodeEnd = null;
            FreeNode nodeStartTmp = null;

            Object2D obj = null;

            // The LoopLabel of the first node identifies the first contour. A change of LoopLabel
            // between nodes splits the node list into separate closed contours.
            int layer = nodes[0].LoopLabel;

            // Признак того, что идет контур нового слоя
            bool firstContourElement = true;

            //Переводим из мм в метры или из дюймов в метры
            // Единицы измерения дюйм или мм
            double convertToMeters = 1;
            // Coordinates are multiplied by 0.0254 when the header declares Mills and are left
            // unscaled otherwise; the same rule is repeated in the other drawing methods.
            if (idfh.Units == UnitsDefenition.Mills)
            {
                convertToMeters = 0.0254; //Коффициент преобразования в метры
            }

            double radius = 0;
            int lastIndex = -1;
            // Each node after a contour's first point yields one segment, from the previous end
            // point to this node. The segment's shape comes from this node's IncludeAngle.
            for (int i = 0; i < nodes.Length; i++)
            {
                //Берем 1 точку
                if (firstContourElement)
                {
                    // The first point of a contour only creates a node and draws nothing; the
                    // segment into the next node is built on the next pass.
                    nodeStart = nodeEnd = new FreeNode(m_tfDoc, convertToMeters * nodes[i].x, convertToMeters * nodes[i].y);
                    nodeEnd.Page = workplane.Page;
                    firstContourElement = false;
                }
                else
                {
                    //Берем по 1 точке
                    try
                    {
                        // Indices already swallowed by FindNextIndex as duplicates are skipped, so
                        // repeated points do not produce zero-length segments.
                        if (i <= lastIndex)
                            continue;

                        // The contour continues only while the next node carries the same
                        // LoopLabel. Otherwise the segment closes back to nodeStart, and the next
                        // node starts a new contour.
                        if (i + 1 < nodes.Length && nodes[i + 1].LoopLabel == layer)
                        {
                            // The previous end becomes this segment's start, which chains segments
                            // end to end and keeps the contour connected.
                            nodeStartTmp = nodeEnd;

                            // Collapses duplicates ahead of i. Example: nodes 7 and 8 coincide and
                            // 9 differs, so lastIndex becomes 8 and index 8 is skipped next pass.
                            lastIndex = FindNextIndex(nodes, i, i + 1, convertToMeters);
                            if (lastIndex == -1)
                            {
                                // This branch only runs if FindNextIndex returns -1, which its
                                // shown code does not do.
                                nodeEnd = new FreeNode(m_tfDoc, convertToMeters * nodes[i].x, convertToMeters * nodes[i].y);
                                lastIndex = i;
                            }
                            else
                            {
                                nodeEnd = new FreeNode(m_tfDoc,
                                    convertToMeters * nodes[lastIndex].x, convertToMeters * nodes[lastIndex].y);
                            }

                            nodeEnd.Page = workplane.Page;
                        }
                        else
                        {
                            // Last node of a LoopLabel run: unless the segment is a full circle,
                            // it ends on nodeStart, so the contour closes on the very same node
                            // object it began with.
                            nodeStartTmp = nodeEnd;
                            // A full circle ends on its own point on the circumference; any other
                            // last segment closes back onto the contour's first point.
                            nodeEnd = nodes[i].IncludeAngle == 360 ? new FreeNode(m_tfDoc, convertToMeters * nodes[i].x, convertToMeters * nodes[i].y) : nodeStart;
                            nodeEnd.Page = workplane.Page;

                            // Resetting firstContourElement and layer here makes the next node
                            // open a fresh contour with its own start point.
                            if (i + 1 < nodes.Length)
                            {
                                firstContourElement = true;
                                layer = nodes[i + 1].LoopLabel;
                            }
                        }
                    }
                    catch
                    {
                        // If anything in the try block throws, the segment falls back to closing
                        // the current contour onto its start point.
                        nodeStartTmp = nodeEnd;
                        nodeEnd = nodeStart;
                    }

                    //Получаем расстояние м/у точками (узлы уже в единицах документа)
                    double distanceR = GetDistance(nodeStartTmp, nodeEnd, 1);

                    // A near-zero included angle, or a segment shorter than 0.01 scaled units
                    // (distance × 0.001 below 1e-5), gives a straight segment. Example: distance
                    // 0.005 is scaled to 5e-6, which is under 1e-5, so a line is drawn.
                    if (Math.Abs(nodes[i].IncludeAngle) < eps || Math.Abs(ConvertMmToMeter(distanceR)) < eps)
                    {
                        //Прямая
                        obj = new ConstructionOutline(m_tfDoc, nodeStartTmp, nodeEnd);
                        obj.Page = workplane.Page;
                    }
                    else
                    {
                        // Only exactly 360 is treated as a circle: the previous point is the
                        // centre and the distance to this node's point is the radius.
                        if (nodes[i].IncludeAngle == 360)
                        {
                            //Полный круг
                            obj = new CircleOutline(m_tfDoc, nodeStartTmp, distanceR);
                            obj.Page = workplane.Page;
                        }
                        else
                        {
                            // A half circle has its chord equal to the diameter, so the radius is
                            // half the distance. The sign of the angle picks the side by swapping
                            // the endpoint order, as for the other arcs.
                            if (Math.Abs(nodes[i].IncludeAngle) == 180)
                            {
                                //Полукруг
                                radius = distanceR / 2.0;
                                if (nodes[i].IncludeAngle == 180)
                                {
                                    obj = new TFlex.Model.Model2D.TwoPointArcOutline(m_tfDoc, nodeStartTmp, nodeEnd, radius);
                                }
                                else
                                {
                                    obj = new TFlex.Model.Model2D.TwoPointArcOutline(m_tfDoc, nodeEnd, nodeStartTmp, radius);
                                }

                                obj.Page = workplane.Page;
                            }
                            else
                            {
                                double angle = nodes[i].IncludeAngle;
                                // Chord to radius: cos(a/2)/sin(a) simplifies to 1/(2·sin(a/2)).
                                // Example: chord 10 and a = 90 gives 10·0.7071/1 = 7.071; a = 270
                                // gives 10·(−0.7071)/(−1) = +7.071.
                                radius = distanceR * Math.Cos(angle / 360.0 * Math.PI) / Math.Sin(nodes[i].IncludeAngle / 180.0 * Math.PI);
                                // For |a| under 180 the radius is forced negative: the 90° example
                                // becomes −7.071, while the 270° one stays +7.071.
                                // TwoPointArcOutline receives these signed radii.
                                if (Math.Abs(angle) < 180 && radius > 0)
                                {
                                    radius = -radius;
                                }
                                // A positive angle keeps the start-to-end order and a negative one
                                // swaps the endpoints, so the sign of IncludeAngle picks the arc's
                                // direction.
                                if (angle > 0)
                                {
                                    obj = new TFlex.Model.Model2D.TwoPointArcOutline(m_tfDoc, nodeStartTmp, nodeEnd, radius);
                                }
                                else
                                {
                                    obj = new TFlex.Model.Model2D.TwoPointArcOutline(m_tfDoc, nodeEnd, nodeStartTmp, radius);
                                }

                                obj.Page = workplane.Page;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Перерисовка контура
        /// </summary>
        /// <param name="idfo">Указатель на класс IDFBoardOutline</param>
        public bool DrawOutline(IDFHeader idfh, IDFBoardOutline idfo)
        {
            // Refreshes the dialog, then draws the board outline on the main workplane inside its
            // own undo block. It needs CreatePage first and is expected before
            // CompleteOutlineDrawing, which profiles whatever this drew.
            m_dlg.Update();
            m_dlg.OutText = Strings.IDS_CreatingOutline;

            m_tfDoc.BeginChanges(Strings.IDS_CreatingOutline);

            //Строим контур

            DrawContours(idfh, idfo.Nodes, m_tfWorkPlane);

            m_tfDoc.EndChanges();
            m_dlg.ProgressBar.Value++;

            System.Windows.Forms.Application.DoEvents();
            return true;
        }

        /// <summary>
        /// Создает рабочую плоскость для области запрета установки компонентов
        /// </summary>
        /// <param name="placeKeepoutLayer"> Слой - селектор </param>
        /// <param name="workplaneType"> Тип плоскости</param>
        /// <param name="placement"> Сторона платы</param>
        /// <param name="offset"> Смещение от плоскости построения </param>
        public Workplane CreatePlaceKeepoutOutlineWorkplane(Layer placeKeepoutLayer,
            StandardWorkplane.StandardType workplaneType, BoardPlacement placement, double offset)
        {
            // Always builds an XOY workplane; the workplaneType argument is not read. The offset
            // moves it along Z, with 0 for the top side and −board height for the bottom side.
            var resultWorkplane = new StandardWorkplane(m_tfDoc, StandardWorkplane.StandardType.XOY);
            resultWorkplane.Layer = placeKeepoutLayer;
            resultWorkplane.AddOffset = new Parameter(offset);

            // A new model page per workplane keeps each region's sketch apart from the board
            // outline page, so profiles built later pick up only this region's contours.
            Page wrksPage = new Page(m_tfDoc, PageType.Model);
            resultWorkplane.Page = wrksPage;

            //Цвет чертежа области запрета установки компонента
            var regionColor = 3;
            // Colour index 3 matches the layer colour set in DrawPlaceKeepoutOutlines and the body
            // colour passed to CreatePlaceKeepoutRegion.
            resultWorkplane.Color = new Parameter(regionColor);

            // Only TOP and BOTTOM get a page name; any other placement leaves the page unnamed.
            // GetPlaceKeepoutExtrHeight later looks for the bottom name in the workplane name.
            switch (placement)
            {
                case BoardPlacement.TOP:
                    wrksPage.Name = Strings.IDS_PlaceKeepoutTopWplsName;
                    break;
                case BoardPlacement.BOTTOM:
                    wrksPage.Name = Strings.IDS_PlaceKeepoutBottomWplsName;
                    break;
            }
            return resultWorkplane;
        }

        /// <summary>
        /// Создает рабочую плоскость для области маршрутизации
        /// </summary>
        /// <param name="routeLayer"> Слой - селектор </param>
        /// <param name="workplaneType"> Тип плоскости</param>
        /// <param name="placement"> Сторона платы</param>
        /// <param name="offset"> Смещение от плоскости построения </param>
        public Workplane CreateRouteOutlineWorkplane(Layer routeLayer, StandardWorkplane.StandardType workplaneType, BoardPlacement placement, double offset)
        {
            // Same pattern as the keepout workplane, but with route colour 9 and a named page for
            // the MIDDLE placement as well.
            var resultWorkplane = new StandardWorkplane(m_tfDoc, StandardWorkplane.StandardType.XOY);
            resultWorkplane.Layer = routeLayer;
            resultWorkplane.AddOffset = new Parameter(offset);

            Page wrksPage = new Page(m_tfDoc, PageType.Model);
            resultWorkplane.Page = wrksPage;

            //Цвет чертежа области маршрутизации
            var routeColor = 9;
            resultWorkplane.Color = new Parameter(routeColor);

            // Any other BoardPlacement value leaves the new page unnamed.
            switch (placement)
            {
                case BoardPlacement.TOP:
                    wrksPage.Name = Strings.IDS_RouteTopWplsName;
                    break;
                case BoardPlacement.MIDDLE:
                    wrksPage.Name = Strings.IDS_RouteMiddleWplsName;
                    break;
                case BoardPlacement.BOTTOM:
                    wrksPage.Name = Strings.IDS_RouteBottomWplsName;
                    break;
            }
            return resultWorkplane;
        }

        /// <summary>
        /// Создает рабочие плоскости для области запрета установки компонентов
        /// </summary>
        /// <param name="routePlacement">Размещение области</param>
        /// <param name="boardHeight">Высота платы </param>
        /// <param name="placeKeepoutLayer">Слой - селектор</param>
        public List<Workplane> CreatePlaceKeepoutWorkplanes(Placement routePlacement, double boardHeight, Layer placeKeepoutLayer)
        {
            // Turns the IDF placement into zero, one or two workplanes; a Placement value not
            // listed below gives an empty list and so no regions.
            var resultWorkplanes = new List<Workplane>();
            double top = 0.0;
            // Bottom sits at −boardHeight, the underside of a board extruded downward from z = 0.
            // For example, height 1.6 gives −1.6.
            double bottom = -boardHeight;
            switch (routePlacement)
            {
                case Placement.TOP:
                    resultWorkplanes.Add(CreatePlaceKeepoutOutlineWorkplane(placeKeepoutLayer, StandardWorkplane.StandardType.XOY, BoardPlacement.TOP, top));
                    break;
                case Placement.BOTTOM:
                    resultWorkplanes.Add(CreatePlaceKeepoutOutlineWorkplane(placeKeepoutLayer, StandardWorkplane.StandardType.XOY, BoardPlacement.BOTTOM, bottom));
                    break;
                case Placement.BOTH:
                    resultWorkplanes.Add(CreatePlaceKeepoutOutlineWorkplane(placeKeepoutLayer, StandardWorkplane.StandardType.XOY, BoardPlacement.TOP, top));
                    resultWorkplanes.Add(CreatePlaceKeepoutOutlineWorkplane(placeKeepoutLayer, StandardWorkplane.StandardType.XOY, BoardPlacement.BOTTOM, bottom));
                    break;
            }

            return resultWorkplanes;
        }

        /// <summary>
        /// Создает рабочие плоскости для области маршрутизации
        /// </summary>
        /// <param name="routePlacement">Размещение области</param>
        /// <param name="boardHeight">Высота платы </param>
        /// <param name="routeLayer">Слой - селектор</param>
        public List<Workplane> CreateRouteWorkplanes(Placement routePlacement, double boardHeight, Layer routeLayer)
        {
            // Route regions can also sit on an inner plane halfway through the board; a placement
            // value not listed gives an empty list.
            var resultWorkplanes = new List<Workplane>();
            double top = 0.0;
            // Example with boardHeight 1.6: TOP at 0, MIDDLE at −0.8, BOTTOM at −1.6; ALL creates
            // all three.
            double middle = -boardHeight / 2.0;
            double bottom = -boardHeight;
            switch (routePlacement)
            {
                case Placement.ALL:
                    resultWorkplanes.Add(CreateRouteOutlineWorkplane(routeLayer, StandardWorkplane.StandardType.XOY, BoardPlacement.TOP, top));
                    resultWorkplanes.Add(CreateRouteOutlineWorkplane(routeLayer, StandardWorkplane.StandardType.XOY, BoardPlacement.MIDDLE, middle));
                    resultWorkplanes.Add(CreateRouteOutlineWorkplane(routeLayer, StandardWorkplane.StandardType.XOY, BoardPlacement.BOTTOM, bottom));
                    break;
                case Placement.TOP:
                    resultWorkplanes.Add(CreateRouteOutlineWorkplane(routeLayer, StandardWorkplane.StandardType.XOY, BoardPlacement.TOP, top));
                    break;
                case Placement.BOTTOM:
                    resultWorkplanes.Add(CreateRouteOutlineWorkplane(routeLayer, StandardWorkplane.StandardType.XOY, BoardPlacement.BOTTOM, bottom));
                    break;
                case Placement.INNER:
                    resultWorkplanes.Add(CreateRouteOutlineWorkplane(routeLayer, StandardWorkplane.StandardType.XOY, BoardPlacement.MIDDLE, middle));
                    break;
                case Placement.BOTH:
                    resultWorkplanes.Add(CreateRouteOutlineWorkplane(routeLayer, StandardWorkplane.StandardType.XOY, BoardPlacement.TOP, top));
                    resultWorkplanes.Add(CreateRouteOutlineWorkplane(routeLayer, StandardWorkplane.StandardType.XOY, BoardPlacement.BOTTOM, bottom));
                    break;
            }

            return resultWorkplanes;
        }

        /// <summary>
        /// Создает профиль для области запрета установки компонентов
        /// </summary>
        /// <param name="workplane"> Плоскость для построения</param>
        /// <param name="placeKeepoutLayer"> Слой селектор для области запрета установки компонентов</param>
        private SketchProfile CreateSketchProfile(Workplane workplane, Layer placeKeepoutLayer)
        {
            // The profile takes its contours from the given workplane's page, so outlines must
            // already be drawn and applied (see DrawOutlines) when this runs.
            SketchProfile resultSketchProfile = new SketchProfile(m_tfDoc)
            {
                WorkSurface = workplane,
                Name = workplane.Name + ". " + Strings.IDS_ProfileName
            };
            resultSketchProfile.Layer = placeKeepoutLayer;
            // The profile inherits the workplane's colour index: 3 for keepout, 9 for route.
            resultSketchProfile.Color = workplane.Color.IntValue;

            return resultSketchProfile;
        }

        /// <summary>
        /// Построение области запрета установки компонентов
        /// </summary>
        /// <param name="idfh">Заголовок</param>
        /// <param name="idfo">Указатель на область запрета установки компонентов</param>
        /// <param name="heightPlate">Высота платы </param>
        public void DrawPlaceKeepoutOutlines(IDFHeader idfh, IDFPlaceKeepout idfo, double heightPlate)
        {
            // A missing keepout record or node list is a silent no-op: no undo block is opened and
            // the progress bar is not stepped.
            if (idfo == null || idfo.Nodes == null)
                return;

            m_dlg.OutText = Strings.IDS_CreatePlaceKeepout;

            m_tfDoc.BeginChanges(Strings.IDS_CreatePlaceKeepout);

            //Слой для области запрета установки компонентов
            var wrkLayer = new Layer(m_tfDoc);
            // One layer is created per call and shared by every keepout workplane, profile and
            // body built in this call.
            wrkLayer.Name = Strings.IDS_PlaceKeepoutLayerName;

            var regionColor = 3;
            wrkLayer.Color = regionColor;

            // The list depends on idfo.Placement: TOP, BOTTOM or both sides, each at its own Z
            // offset.
            var placeKeepoutWorkplanes = CreatePlaceKeepoutWorkplanes(idfo.Placement, heightPlate, wrkLayer);
            if (placeKeepoutWorkplanes != null)
            {
                // Each workplane gets its own copy of the outline, profile and extruded body, so
                // BOTH produces two separate bodies.
                foreach (var workplane in placeKeepoutWorkplanes)
                {
                    CreatePlaceKeepoutRegion(idfh, idfo, wrkLayer, regionColor, workplane);
                }
            }

            m_tfDoc.EndChanges();
            m_dlg.ProgressBar.Value++;
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Высота экструзии для области запрета установки компонентов
        /// </summary>
        /// <param name="workplane"> Текущая плоскость </param>
        /// <param name="sectionHeight"> Высота области запрета установки компонентов </param>
        private double GetPlaceKeepoutExtrHeight(Workplane workplane, double sectionHeight)
        {
            // A keepout with no height still becomes a solid: near-zero thickness is replaced by
            // 0.002 so the extrusion has some depth.
            var minWidth = 0.002;
            if (Math.Abs(sectionHeight) < eps)
            {
                sectionHeight = minWidth;
            }

            //Знак экструзии зависит от размещения плоскости по Oz
            if (workplane.Name.Contains(Strings.IDS_PlaceKeepoutBottomWplsName))
            {
                // Bottom-side regions are extruded the other way. Example: thickness 0 on the
                // bottom plane gives −0.002, and 0.5 gives −0.5.
                sectionHeight *= -1;
            }

            return sectionHeight;
        }

        /// <summary>
        /// Создание областей запрета установки компонентов
        /// </summary>
        /// <param name="idfh"> Заголовок IDF-файла </param>
        /// <param name="idfo"> Элемент интерфейса для доступа к полигонам области запрета установки компонентов </param>
        /// <param name="placeKeepoutLayer"> Слой - селектор </param>
        /// <param name="turquoiseColorIndex"> Индекс цвета области запрета установки компонентов </param>
        /// <param name="workplane"> Рабочая плоскость для области запрета установки компонентов </param>
        private void CreatePlaceKeepoutRegion(IDFHeader idfh, IDFPlaceKeepout idfo, Layer placeKeepoutLayer, int turquoiseColorIndex,
            Workplane workplane)
        {
            // The outlines are drawn first, so that the profile has a contour to take.
            if (!DrawOutlines(idfh, idfo.Nodes, workplane))
                return;

            // Built after DrawOutlines has applied the changes, so the profile can already see the
            // freshly drawn contours.
            SketchProfile resultSketchProfile = CreateSketchProfile(workplane, placeKeepoutLayer);
            // The flat profile is hidden so only the extruded body shows in the scene.
            resultSketchProfile.VisibleInScene = false;

            // Without a closed sheet contour there is nothing to extrude, and the region is left
            // as just its 2D outline and hidden profile.
            if (resultSketchProfile.Geometry.SheetContour == null)
                return;

            // The raw IDF thickness is passed without unit scaling; the zero-height fallback and
            // the bottom-side sign come from GetPlaceKeepoutExtrHeight.
            double sectionHeight = GetPlaceKeepoutExtrHeight(workplane, idfo.Thickness);
            ThickenExtrusion resultExtrusion = CreateExtrudeOper(m_tfDoc, resultSketchProfile.Geometry.SheetContour, null, sectionHeight);
            if (resultExtrusion == null)
                return;

            resultExtrusion.Layer = placeKeepoutLayer;
            // The body is put on the keepout layer with the same colour index that the workplane
            // and layer received.
            resultExtrusion.Color = new Parameter(turquoiseColorIndex);
            resultExtrusion.Name = String.Format("{0}. {1}", workplane.Name, Strings.IDS_PlaceKeepoutBodyName);

            SetMaterialParamsPlaceKeepoutRegion(resultExtrusion, idfo.Thickness);
        }

        /// <summary>
        /// Получить белый материал маркировки
        /// </summary>
        /// <returns> "Графический объект" Материал белый </returns>
        private Material GetMarkingMaterial()
        {
            // The name lookup goes through the library by string, so a missing material yields
            // whatever GetFromLibrary returns and the callers assign that as is.
            return GetMaterialByName(BRDImport.Strings.IDS_MaterialWhiteColor);
        }

        /// <summary>
        /// Получить материал по его имени из библиотеки материалов
        /// </summary>
        /// <param name="name"> Имя материала </param>
        private Material GetMaterialByName(string name)
        {
            // Every material lookup in this class is routed through here, against the current
            // target document.
            return Material.GetFromLibrary(m_tfDoc, name);
        }

        /// <summary>
        /// Установка параметров материала для области запрета установки компонентов
        /// </summary>
        /// <param name="extrOper"> Текущий объект типа "Элемент через сечения" </param>
        /// <param name="heightSection"> Высота экструзии </param>
        private void SetMaterialParamsPlaceKeepoutRegion(ThickenExtrusion extrOper, double heightSection)
        {
            // When the yellow material is not found the extrusion keeps its defaults, including
            // its transparency.
            Material tfMaterial = Material.GetFromLibrary(m_tfDoc, BRDImport.Strings.IDS_MaterialYellowColor);
            if (tfMaterial != null)
            {
                // Only keepouts with real thickness are made partly transparent (0.2); zero-height
                // keepouts stay opaque, which keeps the 0.002 fallback slab visible.
                if (Math.Abs(heightSection) > eps)
                {
                    extrOper.Transparency = 0.2;
                }
                extrOper.Material = tfMaterial;
            }
        }

        /// <summary>
        /// Построение областей маршутизации
        /// </summary>
        /// <param name="idfh">Заголовок</param>
        /// <param name="idfo">Указатель на класс IDFRouteOutline</param>
        public void DrawRouteOutlines(IDFHeader idfh, IDFRouteOutline idfo, double heightPlate)
        {
            // A missing route record or node list returns before any undo block or progress step.
            if (idfo == null || idfo.Nodes == null)
                return;

            m_dlg.OutText = BRDImport.Strings.IDS_CreatingRouteOutline;

            m_tfDoc.BeginChanges(BRDImport.Strings.IDS_CreatingRouteOutline);

            //Слой для области маршрутизации
            var routeLayer = new Layer(m_tfDoc);

            //Цвет области маршрутизации
            var routeColor = 9;
            // Colour index 9 matches CreateRouteOutlineWorkplane, so the layer, workplanes and
            // profiles share one colour.
            routeLayer.Color = routeColor;
            routeLayer.Name = Strings.IDS_RouteLayerName;

            // The offsets come from idfo.RoutePlacement; heightPlate sets the bottom plane and
            // halves to give the middle plane.
            var workplanes = CreateRouteWorkplanes(idfo.RoutePlacement, heightPlate, routeLayer);
            if (workplanes != null)
            {
                foreach (var workplane in workplanes)
                {
                    // Route regions stay as outlines plus a semi-transparent profile per plane;
                    // unlike keepouts, no extrusion is made.
                    DrawOutlines(idfh, idfo.Nodes, workplane);

                    // Must come after DrawOutlines, whose ApplyChanges makes the contours visible
                    // to the new profile.
                    var sketchProfile = CreateSketchProfile(workplane, routeLayer);

                    //Установка прозрачности области маршрутизации
                    SetRouteSectionTransparency(sketchProfile);
                }
            }
            m_tfDoc.EndChanges();
            m_dlg.ProgressBar.Value++;

            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Установка прозрачности области маршрутизации
        /// </summary>
        private static void SetRouteSectionTransparency(SketchProfile sketchProfile)
        {
            // 0.3 transparency, a bit more than the 0.2 used for keepout bodies.
            var transparency = 0.3;
            sketchProfile.Transparency = transparency;
        }

        /// <summary>
        /// Построение контуров области платы
        /// </summary>
        /// <param name="idfh">Заголовок IDF-файла </param>
        /// <param name="nodes">Массив точек</param>
        /// <param name="workplane">Рабочая плоскость</param>
        private bool DrawOutlines(IDFHeader idfh, IDFOutlineNode[] nodes, Workplane workplane)
        {
            // A null node list draws nothing yet still returns true, so callers cannot tell an
            // empty region from a drawn one.
            if (nodes != null)
            {
                m_dlg.Update();
                DrawContours(idfh, nodes, workplane);
                // Committing the contours here lets a SketchProfile created right afterwards on
                // this workplane find them.
                m_tfDoc.ApplyChanges();
            }
            return true;
        }

        /// <summary>
        /// Построение окружностей
        /// </summary>
        /// <param name="idfh">Заголовок</param>
        /// <param name="idfdh">Указатель на класс IDFDrilledHoles</param>
        /// <param name="type">Тип необходимого отверстия - сверленные/фрезерованные</param>
        public bool DrawDrilledHoles(IDFHeader idfh, IDFBoardOutline idfo, IDFDrilledHoles idfdh, int type)
        {
            // Only holes whose type shares a bit with the type mask are drawn, so a mask with
            // several bits set draws several hole kinds in one pass. The idfo argument is not
            // read.
            m_dlg.Update();

            // Единицы измерения дюйм или мм
            double convertToMeter = 1;
            // Same 0.0254 scale for Mills as DrawContours, so holes line up with the board outline
            // on the same page.
            if (idfh.Units == UnitsDefenition.Mills)
            {
                convertToMeter = 0.0254; //Коффициент преобразования в метры
            }


            if (!m_dlg.bIsWork)
                return true;

            m_dlg.OutText = Strings.IDS_CreateDrillHoles;

            m_tfDoc.BeginChanges(Strings.IDS_CreateDrillHoles);

            // idfdh.Nodes is used without a null check here, unlike in the placement helpers.
            for (int i = 0; i < idfdh.Nodes.Length; i++)
            {
                //Проверка на совпадение типов отверстий
                if ((idfdh.Nodes[i].HoleType & (HoleType)type) != 0)
                {
                    //Отрисовка, если есть совпадения
                    var centerPoint = new FreeNode(m_tfDoc);
                    // Holes are placed on the main workplane page, so the board profile made later
                    // in CompleteOutlineDrawing also sees them.
                    centerPoint.Page = m_tfWorkPlane.Page;
                    centerPoint.X = convertToMeter * idfdh.Nodes[i].x;
                    centerPoint.Y = convertToMeter * idfdh.Nodes[i].y;

                    // Centre is the scaled hole position and radius is half the scaled diameter.
                    // Example in Mills: diameter 40 gives radius 0.508.
                    var hole = new CircleOutline(m_tfDoc, centerPoint, convertToMeter * idfdh.Nodes[i].Diameter / 2);
                    hole.Page = m_tfWorkPlane.Page;
                }
            }

            m_tfDoc.EndChanges();
            m_dlg.ProgressBar.Value++;

            System.Windows.Forms.Application.DoEvents();
            return true;
        }

        /// <summary>
        /// Выдавливание контуров на заданную в библиотеке высоту
        /// </summary>
        /// <param name="idfh">Заголовок</param>
        /// <param name="idfo">Указатель на класс IDFBoardOutline</param>
        public bool CompleteOutlineDrawing(IDFHeader idfh, IDFBoardOutline idfo)
        {
            // Extrudes whatever contours are on the main workplane page into the board body;
            // DrawOutline and DrawDrilledHoles should already have run.
            m_dlg.Update();
            double convertToMeter;
            if (idfh.Units == UnitsDefenition.Mills)
            {
                convertToMeter = 0.0254;
            }
            else
            {
                convertToMeter = 1;
            }

            if (!m_dlg.bIsWork)
                return true;

            m_dlg.OutText = Strings.IDS_ExtrudeBoard;

            m_tfDoc.BeginChanges(Strings.IDS_Extrude);

            var boardMaterial = GetMaterialByName(BRDImport.Strings.IDS_MaterialGreenColor);

            // The profile is tied to the main workplane and the document is applied before
            // SheetContour is read, otherwise the profile geometry would not yet exist.
            m_tfProfile = new SketchProfile(m_tfDoc);
            m_tfProfile.WorkSurface = m_tfWorkPlane;

            m_tfDoc.ApplyChanges();

            m_tfOper = new ThickenExtrusion(m_tfDoc);
            // Uses the sheet contour only; unlike the text and fragment code, there is no fallback
            // to a wire contour.
            m_tfOper.Profile.Add(m_tfProfile.Geometry.SheetContour);
            // Thickness is scaled for Mills; zero or negative thickness falls back to a fixed
            // length of 5.
            m_tfOper.ForwardLength = idfo.Thickness > 0 ? (convertToMeter * idfo.Thickness) : 5;
            // Reverse sends the board below the XOY plane, which is why bottom-side parts, labels
            // and regions elsewhere sit at −thickness.
            m_tfOper.Reverse = true;
            m_tfOper.Material = boardMaterial;

            m_tfDoc.EndChanges();
            m_dlg.ProgressBar.Value++;

            System.Windows.Forms.Application.DoEvents();
            return true;
        }

        /// <summary>
        /// Рисование компонентов
        /// </summary>
        /// <param name="idfh">заголовок</param>
        /// <param name="idfo">Указатель на класс IDFBoardOutline</param>
        /// <param name="idfdh">Указатель на класс IDFDrilledHoles для определения смысловых графических характеристик компонентов</param>
        /// <param name="idfp">Указатель на класс IDFPlacement для получения списка компонентов в файле</param>
        /// <param name="idfat">Указатель на класс IDFAssemblageTable</param>
        public bool DrawPlacement(IDFHeader idfh, IDFBoardOutline idfo,
                                 IDFDrilledHoles idfdh,
                                 IDFPlacement idfp,
                                 IDFAssemblageTable idfat, bool bPartName)
        {
            // Main component stage: each placement record becomes a Fragment3D inserted into the
            // assembly, and reference designators are written into the product structure at the
            // end.
            double convertToMeter;
            if (idfh.Units == UnitsDefenition.Mills)
            {
                convertToMeter = 0.0254;
            }
            else
            {
                convertToMeter = 1;
            }

            if (!m_dlg.bIsWork)
                return true;

            m_dlg.OutText = Strings.IDS_CreateItems;

            IDFPlacementNode currentFile;

            // Collects fragment id and designator pairs while fragments are created, to be matched
            // against product-structure rows once the document is regenerated.
            List<PosDesignationData> posDesignationData = new List<PosDesignationData>(idfp.Nodes.Length);

            m_tfDoc.BeginChanges(Strings.IDS_CreateItems);

            for (int i = 0; i < idfp.Nodes.Length; i++)
            {
                m_dlg.Update();
                // After cancel the loop keeps running but skips every remaining node without
                // touching the progress bar.
                if (!m_dlg.bIsWork)
                {
                    continue;
                }

                currentFile = idfp.Nodes[i];
                try
                {
                    IDFAssemblageElement element;
                    // The table lookup key is the part number when bPartName is true and the
                    // package name otherwise; GetNodePlacement3D uses the same rule.
                    if (bPartName == true)
                    {
                        idfat.FindNode(idfp.Nodes[i].PartNumber, out element, bPartName);
                    }
                    else
                    {
                        idfat.FindNode(idfp.Nodes[i].PackageName, out element, bPartName);
                    }

                    // Parts that are neither found, generated nor found in a library are skipped,
                    // still stepping the progress bar.
                    if (!element.IsFounded && !element.IsGenerated && !element.IsLibFounded)
                    {
                        m_dlg.ProgressBar.Value++;
                        System.Windows.Forms.Application.DoEvents();
                        continue;
                    }

                    LibraryConfigurations configs = Application.LibraryConfigurations;
                    string sTrgPath;

                    // Paths without '<' are plain file paths and are rewritten into library form
                    // when a configured library folder matches.
                    if (element.Path.IndexOf('<') == -1)
                    {
                        // The trailing separator lets the folder be compared directly with each
                        // library's FullPath string.
                        sTrgPath = Path.GetDirectoryName(element.Path) + Path.DirectorySeparatorChar;

                        // Each match rewrites element.Path to "<LibraryName>file name". If several
                        // libraries match, the last one wins.
                        for (int i1 = 0; i1 < configs.Count; i1++)
                        {
                            LibraryConfiguration conf1 = configs.GetLibraryConfiguration(i1);
                            for (int i2 = 0; i2 < conf1.Count; i2++)
                                if (conf1.GetLibrary(i2).FullPath == sTrgPath)
                                    element.Path = "<" + conf1.GetLibrary(i2).Name + ">" + Path.GetFileName(element.Path);
                        }
                    }
                    else
                    {
                        // Library-form path: the text between the first '<' and the first '>' is
                        // the library name and the rest is the file name.
                        int indFirstBrS = element.Path.IndexOf('<');
                        int indSecondBrS = element.Path.IndexOf('>');
                        string sLib = "", sFile = "";
                        IDFDBTables idfdbt = new IDFDBTables();

                        for (int i1 = indFirstBrS + 1; i1 < indSecondBrS; i1++)
                            sLib += element.Path[i1].ToString();
                        for (int i1 = indSecondBrS + 1; i1 < element.Path.Length; i1++)
                            sFile += element.Path[i1].ToString();

                        // The library name is resolved to a folder through the IDF database
                        // tables; a missing file skips this part.
                        sTrgPath = idfdbt.GetLibraryPath(sLib) + sFile;
                        if (!File.Exists(sTrgPath))
                            continue;
                    }

                    // The fragment is created from element.Path, which here is either the
                    // rewritten library form or the original library-form string.
                    Fragment3D fr = new Fragment3D(element.Path, m_tfDoc);
                    var deprecatedSymmetryVar = fr.GetVariables().Where(v => v.Name == legacySymmetryVarName).FirstOrDefault();
                    // True when the fragment has no legacySymmetry variable or one with a nonzero
                    // value; only an explicit 0, as CreateFragment writes, turns the extra −180°
                    // rotation below off.
                    bool symmetryVarIsPresented = deprecatedSymmetryVar?.RealValue?.Value == 0 ? false : true;

                    // Fragments keep their default configuration unless the assemblage entry names
                    // a different one.
                    if (element.Configuration != "Default")
                    {
                        fr.Configuration = element.Configuration;
                    }

                    //сберегаем фрагмент, чтобы вставить туда обозначение позиции
                    PosDesignationData newPosized = new PosDesignationData(fr.ObjectId, currentFile.UserReference);
                    // Recorded before the transforms are built, so the designator is still filled
                    // in later even if a later step in this try block throws.
                    posDesignationData.Add(newPosized);

                    // Имя переменной с именем компонента в условой библиотеке компонентов
                    FragmentVariableValue nameVariable = (fr.GetVariables()).Where(v => v.Name == Strings.IDS_NameVarName).FirstOrDefault();
                    if (nameVariable != null)
                    {
                        nameVariable.TextValue = element.PartName ?? string.Empty;
                    }

                    // Имя переменной с типом корпуса в условой библиотеке компонентов
                    FragmentVariableValue descriptionVariable = (fr.GetVariables()).Where(v => v.Name == Strings.IDS_DescriptionVarName).FirstOrDefault();
                    if (descriptionVariable != null)
                    {
                        descriptionVariable.TextValue = element.CaseName ?? string.Empty;
                    }

                    // The fragment and its children are listed in the bill of materials.
                    fr.IncludeInNewBom = IncludeInBom.SelfAndChildren;

                    //Ставим элементы из библиотеки
                    TransformationGroupContainer container = fr.Transformations;
                    // Clearing the base groups first means only the groups added below position
                    // the fragment.
                    container.DeleteAllBaseTransfGroups();

                    // Group 1 translates by the negated placement coordinates; GetNodePlacement3D
                    // negates them back when labels are placed.
                    TransformationGroup atomar_transform = container.AddBaseTransfGroup();

                    //Перемещение по оси OX и OY
                    atomar_transform.AddMoveTransf(TransformationCoordinate.X, -convertToMeter * currentFile.x);
                    // Moves use the same 0.0254 factor for Mills as the outline.
                    atomar_transform.AddMoveTransf(TransformationCoordinate.Y, -convertToMeter * currentFile.y);

                    // Bottom-side parts are dropped by the board thickness because the board body
                    // is extruded downward from the XOY plane (Reverse in CompleteOutlineDrawing).
                    if (currentFile.BoardSide == BoardSide.Bottom)
                    {
                        //Перемещение по оси OZ
                        atomar_transform.AddMoveTransf(TransformationCoordinate.Z, -convertToMeter * idfo.Thickness);
                    }

                    // Поворот согласно указанному углу для 0-й стороны
                    var horizontalMirrorGroup = container.AddBaseTransfGroup();

                    //Выполняем поворот на 180 относительно оси OY, для дорисовки компонентов на нижней плоскости
                    if (currentFile.BoardSide == BoardSide.Bottom)
                    {
                        // For bottom-side parts a matrix diag(−1, 1, −1, 1) mirrors X and Z,
                        // turning the part upside down onto the underside.
                        var mirrorAlongOx = new AffineTransformation();

                        //Обнуление матрицы проецирования
                        for (var i1 = 0; i1 < 3; i1++)
                        {
                            for (var j = 0; j < 3; j++)
                            {
                                mirrorAlongOx[j][i1] = 0.0;
                            }
                        }
                        // The upper 3×3 block was zeroed first, so only these diagonal entries
                        // remain; the translation row and column are not touched.
                        mirrorAlongOx[0][0] = -1.0;
                        mirrorAlongOx[1][1] = 1.0;
                        mirrorAlongOx[2][2] = -1.0;

                        mirrorAlongOx[3][3] = 1.0;

                        // The mirror goes into the second group, after the translation group.
                        horizontalMirrorGroup.AddMap(mirrorAlongOx);

                        // Example: RotationAngle 90 gives a 90° turn for fragments marked with
                        // legacySymmetry 0, and −90° for the others.
                        if (symmetryVarIsPresented)
                        {
                            horizontalMirrorGroup.AddRotateTransf(TransformationCoordinate.Z, currentFile.RotationAngle - 180);
                        }
                        else
                        {
                            horizontalMirrorGroup.AddRotateTransf(TransformationCoordinate.Z, currentFile.RotationAngle);
                        }
                    }
                    //Изменение направления осей
                    else
                    {
                        if (symmetryVarIsPresented)
                        {
                            horizontalMirrorGroup.AddRotateTransf(TransformationCoordinate.Z, currentFile.RotationAngle - 180);
                        }
                        else
                        {
                            horizontalMirrorGroup.AddRotateTransf(TransformationCoordinate.Z, currentFile.RotationAngle);
                        }
                    }

                    // Group 3 lifts zero-height parts off the board surface.
                    var movingGroupByMarkingLayer = container.AddBaseTransfGroup();

                    //Смещение деталей, учитывая высоту слоя маркировки
                    if (Math.Abs(element.ComponentHeight) < eps)
                    {
                        // Only parts with near-zero ComponentHeight are moved: up 7e-4 on the top
                        // side, down 7e-4 on the bottom side. Other parts are not moved.
                        double moveZ = 7E-4;

                        if (currentFile.BoardSide == BoardSide.Top)
                        {
                            movingGroupByMarkingLayer.AddMoveTransf(TransformationCoordinate.Z, moveZ);
                        }
                        else
                        {
                            if (currentFile.BoardSide == BoardSide.Bottom)
                            {
                                movingGroupByMarkingLayer.AddMoveTransf(TransformationCoordinate.Z, -moveZ);
                            }
                        }
                    }
                    // Reference-type designators use the user reference as the fragment name,
                    // which is the name GetNodePlacement3D searches for when placing labels.
                    fr.Name = currentFile.Reference == ReferenceDesignator.Reference ? currentFile.UserReference : currentFile.Reference.ToString();

                    // The fragment is fixed by its own source coordinate system, so the transforms
                    // above act relative to that system.
                    fr.FixByFragmentLCS(fr.SourceLCSName, null);

                }
                catch
                {
                }

                // Any failure in the try block is swallowed; the part is simply missing and the
                // progress bar still advances.
                m_dlg.ProgressBar.Value++;
                System.Windows.Forms.Application.DoEvents();
            }

            // Regeneration with UpdateProductStructures builds the product-structure rows that the
            // next call searches.
            m_tfDoc.Regenerate(new RegenerateOptions { UpdateProductStructures = true });
            // Runs inside the same undo block, after regeneration, so the rows can be matched to
            // the fragment ids gathered above.
            FillPositionDesignationInProductStructure(m_tfDoc, posDesignationData);

            m_tfDoc.EndChanges();
            return true;
        }

        //Создание элемента экструзии
        private ThickenExtrusion CreateExtrudeOper(Document tfDoc, ModelContour modelContour,
                                                       Material tfMaterial, double extrudeLength)
        {
            // Shared extrusion builder for keepout bodies and generated component bodies.
            ThickenExtrusion result_oper = new ThickenExtrusion(tfDoc);
            result_oper.Profile.Add(modelContour);
            double defaultExtrusionHeight = 5.0;
            // Near-zero length falls back to 5.0, while a negative length is kept, so the sign of
            // the keepout height carries through as direction.
            result_oper.ForwardLength = Math.Abs(extrudeLength) > eps ? extrudeLength : defaultExtrusionHeight;

            if (tfMaterial != null)
                result_oper.Material = tfMaterial;

            return result_oper;
        }

        //Создание операции сшивания
        private Sew CreateSewOper(Document tfDoc, ModelContour modelContour,
                                    Material tfMaterial)
        {
            // Used for zero-height generated components: the sheet is sewn as is instead of being
            // extruded.
            Sew result_oper = new Sew(tfDoc);
            result_oper.Sheets.Add(modelContour);
            result_oper.Material = tfMaterial;
            return result_oper;
        }

        /// <summary>
        /// Создание нового документа
        /// </summary>
        /// <param name="idfh">Заголовок</param>
        /// <param name="idfen">Указатель на класс IDFElectricalNode</param>
        /// <param name="sOutput">Директория для создаваемого файла</param>
        protected bool CreateFragment(IDFHeader idfh,
                                      IDFElectricalNode idfen,
                                      String sOutput)
        {
            // Builds and saves one standalone fragment document from an IDF electrical outline.
            // The units come from idfen rather than the header, and idfen.Nodes must hold at least
            // one node.
            m_dlg.Update();

            double convertToMeters;
            // Example in Mills: a node at (100, 50) becomes (2.54, 1.27).
            if (idfen.Units == UnitsDefenition.Mills)
            {
                convertToMeters = 0.0254;
            }
            else
            {
                convertToMeters = 1;
            }

            if (!m_dlg.bIsWork)
                return true;

            // A separate document, so the fragment is built apart from the assembly and does not
            // touch m_tfDoc.
            Document fragmentDoc = Application.NewDocument(true);

            fragmentDoc.BeginChanges(Strings.IDS_CreateItem);

            // Добавленение переменной для поддержки работы объекта в новой библиотеке компонентов
            var legacySymmetryVar = new Variable(fragmentDoc, legacySymmetryVarName, 0.0);
            // Exported and hidden with value 0, so DrawPlacement leaves out the −180° rotation for
            // fragments made here.
            legacySymmetryVar.External = true;
            legacySymmetryVar.Hidden = true;

            double radius;
            // The workplane is applied at once so the outline drawn below can be placed on its
            // page.
            var wrkPlane = new StandardWorkplane(fragmentDoc, StandardWorkplane.StandardType.XOY);
            // Without this commit the workplane page is not yet in the document when the first
            // FreeNode is placed on it.
            fragmentDoc.ApplyChanges();

            //Получаем материал для построения
            var fragmentMaterial = GetMaterialByName(BRDImport.Strings.IDS_MaterialBlueColor);

            FreeNode nodeStart, nodeEnd, nodeStartTmp;
            Object2D obj;

            // All three references start at node 0, the start of the single contour; LoopLabel is
            // not looked at here, so every node belongs to one outline.
            nodeStartTmp = nodeStart = nodeEnd = new FreeNode(fragmentDoc, convertToMeters * idfen.Nodes[0].x, convertToMeters * idfen.Nodes[0].y);
            nodeEnd.Page = wrkPlane.Page;

            // Each node i closes a segment from node i−1, and the node's IncludeAngle picks its
            // shape.
            for (int i = 1; i < idfen.Nodes.Length; i++)
            {
                // The distance comes from raw IDF coordinates scaled by the unit factor, so it
                // matches the FreeNode positions.
                double distanceR = GetDistance(idfen.Nodes[i], idfen.Nodes[i - 1], convertToMeters);

                nodeStartTmp = nodeEnd;

                // The last node ends on the very first FreeNode, closing the outline on the same
                // node object.
                if (i == idfen.Nodes.Length - 1)
                {
                    nodeEnd = nodeStart;
                }
                else
                {
                    nodeEnd = new FreeNode(fragmentDoc, convertToMeters * idfen.Nodes[i].x, convertToMeters * idfen.Nodes[i].y);
                }
                nodeEnd.Page = wrkPlane.Page;

                // Here ±360 both mean a circle, centred on the previous point with a radius equal
                // to its distance from node i.
                if (Math.Abs(idfen.Nodes[i].IncludeAngle) == 360)
                {
                    double firstA = convertToMeters * idfen.Nodes[i].x;
                    double firstB = convertToMeters * idfen.Nodes[i - 1].x;
                    double secondA = convertToMeters * idfen.Nodes[i].y;
                    double secondB = convertToMeters * idfen.Nodes[i - 1].y;

                    radius = Math.Pow((firstA - firstB) * (firstA - firstB) +
                                       (secondA - secondB) * (secondA - secondB), 0.5);

                    //Полный круг
                    obj = new CircleOutline(fragmentDoc, nodeStartTmp, radius);
                    obj.Page = wrkPlane.Page;
                }
                else
                {
                    // Half circle: chord equals diameter, so radius = distance/2. Example: points
                    // 8 apart give radius 4, and a negative angle swaps the endpoints.
                    if (Math.Abs(idfen.Nodes[i].IncludeAngle) == 180)
                    {
                        double firstA = convertToMeters * idfen.Nodes[i].x;
                        double firstB = convertToMeters * idfen.Nodes[i - 1].x;
                        double secondA = convertToMeters * idfen.Nodes[i].y;
                        double secondB = convertToMeters * idfen.Nodes[i - 1].y;

                        radius = Math.Pow((firstA - firstB) * (firstA - firstB) +
                                           (secondA - secondB) * (secondA - secondB), 0.5) / 2.0;

                        //Полукруг
                        if (idfen.Nodes[i].IncludeAngle == 180)
                        {
                            obj = new TwoPointArcOutline(fragmentDoc, nodeStartTmp, nodeEnd, radius);
                        }
                        else
                        {
                            obj = new TwoPointArcOutline(fragmentDoc, nodeEnd, nodeStartTmp, radius);
                        }

                        obj.Page = wrkPlane.Page;
                    }
                    else
                    {
                        // Lines are tested after the circle and half-circle cases. Here the
                        // distance is compared with eps directly, without the ×0.001 used in
                        // DrawContours.
                        if (idfen.Nodes[i].IncludeAngle == 0 || Math.Abs(distanceR) < eps) //Прямая
                        {
                            obj = new ConstructionOutline(fragmentDoc, nodeEnd, nodeStartTmp);
                            obj.Page = wrkPlane.Page;
                        }
                        else
                        {
                            double firstA = convertToMeters * idfen.Nodes[i].x;
                            double firstB = convertToMeters * idfen.Nodes[i - 1].x;
                            double secondA = convertToMeters * idfen.Nodes[i].y;
                            double secondB = convertToMeters * idfen.Nodes[i - 1].y;

                            double angle = idfen.Nodes[i].IncludeAngle;
                            // Same chord-to-radius rule as DrawContours: chord 10 at 90° gives
                            // 7.071, made negative because |angle| < 180.
                            radius = Math.Pow((firstA - firstB) * (firstA - firstB) +
                                               (secondA - secondB) * (secondA - secondB), 0.5) *
                                     Math.Cos(angle / 360.0 * Math.PI) /
                                     Math.Sin(idfen.Nodes[i].IncludeAngle / 180.0 * Math.PI);
                            if (Math.Abs(angle) < 180 && radius > 0)
                            {
                                radius = -radius;
                            }
                            if (angle > 0)
                            {
                                obj = new TwoPointArcOutline(fragmentDoc, nodeStartTmp, nodeEnd, radius);
                            }
                            else
                            {
                                obj = new TwoPointArcOutline(fragmentDoc, nodeEnd, nodeStartTmp, radius);
                            }

                            obj.Page = wrkPlane.Page;
                        }
                    }
                }
            }

            // The outline is committed before the profile is made so the profile can collect it.
            fragmentDoc.ApplyChanges();
            var profile1 = new SketchProfile(fragmentDoc);
            profile1.WorkSurface = wrkPlane;

            fragmentDoc.ApplyChanges();

            // A closed sheet gives a solid when there is a height and a sewn sheet when there is
            // not; a wire-only contour is extruded, and at zero height CreateExtrudeOper uses 5.0.
            if (profile1.Geometry.SheetContour != null)
            {
                // Создание выдавленного профиля
                if (Math.Abs(idfen.Height) > eps)
                {
                    CreateExtrudeOper(fragmentDoc, profile1.Geometry.SheetContour, fragmentMaterial, idfen.Height * convertToMeters);
                }
                else //Генерация если высоты нет
                {
                    // Zero-height parts stay flat; DrawPlacement lifts such parts by 7e-4 off the
                    // board through their ComponentHeight.
                    CreateSewOper(fragmentDoc, profile1.Geometry.SheetContour, fragmentMaterial);
                }
            }
            else if (profile1.Geometry.WireContour != null) //Генерация если есть сечение и указана высота
            {
                CreateExtrudeOper(fragmentDoc, profile1.Geometry.WireContour, fragmentMaterial, idfen.Height * convertToMeters);
            }

            //Нужно для использования в модуле Получить 3D-модели
            var varls = fragmentDoc.GetVariables();
            // Name and description variables are made external so the values DrawPlacement
            // assigns can reach the fragment.
            Variable nameVar = varls.Where(v => v.Name == Strings.IDS_NameVarName).FirstOrDefault();
            if (nameVar != null)
            {
                nameVar.External = true;
            }
            //Нужно для использования в модуле Получить 3D-модели
            Variable typeVar = varls.Where(v => v.Name == Strings.IDS_DescriptionVarName).FirstOrDefault();
            if (typeVar != null)
            {
                typeVar.External = true;
            }

            fragmentDoc.EndChanges();
            // sOutput must be a full file path; DrawPlacement loads fragments from element.Path,
            // and CreateFragments passes the assemblage entry's Path here.
            fragmentDoc.SaveAs(sOutput); //Обязательно путь к файлу
            fragmentDoc.Close();

            return true;
        }

        /// <summary>
        /// Вставляет в фрагменты обозначения позиций из переданной структуры 
        /// </summary>
        /// <param name="assemblyDoc">Документ сборки</param>
        /// <param name="posDesignationData">Обозначения позиций</param>
        private static void FillPositionDesignationInProductStructure(Document assemblyDoc, List<PosDesignationData> posDesignationData)
        {
            // Missing or empty input returns before the product structures are read.
            if (assemblyDoc == null || posDesignationData == null || posDesignationData.Count <= 0)
            {
                return;
            }

            // Every product structure in the document is searched, and a designator is written in
            // each one that contains a matching fragment row.
            var structures = assemblyDoc.GetProductStructures();

            if (structures == null)
            {
                return;
            }

            foreach (var structure in structures)
            {
                // A structure without rows is skipped instead of ending the whole pass.
                var rows = structure.GetAllRowElements();
                if (rows == null)
                {
                    continue;
                }
                foreach (var row in rows)
                {
                    // Rows are matched through their first-level source fragment and the 3D
                    // fragment linked to it.
                    var fragment2D = row.SourceFragmentFirstLevel;
                    if (fragment2D == null)
                        continue;
                    var fragment3D = Fragment3D.FindAssociatedFragment(fragment2D);
                    if (fragment3D == null)
                    {
                        continue;
                    }

                    // The first record with the same fragment ObjectId wins; rows with no record
                    // keep their generated value.
                    PosDesignationData posDesignData = posDesignationData.Where(data => data.fragmentId == fragment3D?.ObjectId).FirstOrDefault();

                    if (posDesignData != null)
                    {
                        // The target cell is picked by PositionDesignationGuid; rows without that
                        // column are left alone.
                        RowElementCell cell = row.GetCell(PositionDesignationGuid);
                        if (cell != null)
                        {
                            // The cell is marked user-defined and not generated, so the designator
                            // is stored as entered text rather than a computed value.
                            cell.IsUserDefined = true;
                            cell.IsGenerated = false;
                            cell.Text = posDesignData.positionDesignationValue;
                        }
                    }
                }
            }
        }

        public class PosDesignationData
        {
            /// <summary>
            /// Pairs a 3D fragment's ObjectId with the designator text to write into that
            /// fragment's product-structure row.
            /// </summary>
            public PosDesignationData(ObjectId _fragmentId, string _positionDesignationValue)
            {
                fragmentId = _fragmentId;
                positionDesignationValue = _positionDesignationValue;
            }

            public ObjectId fragmentId { get; set; }
            public string positionDesignationValue { get; set; }
        }

        /// <summary>
        /// Создание файлов-фрагментов
        /// </summary>
        /// <param name="idfh">Заголовок</param>
        /// <param name="idfat">Указатель на класс IDFAssemblageTable</param>
        /// <param name="idfdbt">Указатель на класс IDFDBTables</param>
        /// <param name="idfe">Указатель на класс IDFElectrical</param>
        public bool CreateFragments(IDFHeader idfh,
                                    IDFAssemblageTable idfat,
                                    IDFDBTables idfdbt,
                                    IDFElectrical idfe)
        {
            // One component record is reused for every library entry this call writes.
            var component = new IDFDBComponent();

            if (!m_dlg.bIsWork)
                return true;

            // Only assemblage entries marked IsGenerated become fragment files; others are
            // expected to exist in a library already.
            if (idfat.Nodes != null)
            {
                IDFElectricalNode currentFile;
                for (int i = 0; i < idfat.Nodes.Length; i++)
                {
                    // A cancel stops new fragments from being generated but the loop still runs
                    // through the rest without effect.
                    if (m_dlg.bIsWork && idfat.Nodes[i].IsGenerated)
                    {
                        //Ищем в idfe файл по имени
                        idfe.FindNode(idfat.Nodes[i].PartName, out currentFile);

                        m_dlg.OutText = BRDImport.Strings.IDS_GeneratingItem + " \"" + idfat.Nodes[i].PartName + "\"";

                        // The electrical height is copied to ComponentHeight, which DrawPlacement
                        // then checks to lift zero-height parts.
                        idfat.Nodes[i].ComponentHeight = currentFile.Height;
                        // The first failing CreateFragment aborts the whole batch with false; the
                        // CreateFragment shown here returns true on every path.
                        if (!CreateFragment(idfh, currentFile, idfat.Nodes[i].Path))
                            return false;

                        // Если компонент есть в idf-файле результатов генерации, то нужно его добавит в условную библиотку компонентов
                        if (idfat.Nodes[i].IsWriteToLibrary)
                        {
                            // Entries marked IsWriteToLibrary are registered in the component
                            // database so later imports can find them by part name.
                            component.PartName = idfat.Nodes[i].PartName;
                            component.CaseName = idfat.Nodes[i].CaseName;
                            // The stored path is in library form, "<Electric>" plus the file name,
                            // which DrawPlacement resolves through GetLibraryPath.
                            component.Path = "<Electric>" + Path.GetFileName(idfat.Nodes[i].Path);
                            component.Configuration = "Default";

                            idfdbt.AddNewComponent(component);
                        }

                        m_dlg.ProgressBar.Value++;

                        System.Windows.Forms.Application.DoEvents();
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Временное хранилище для фрагментов
        /// </summary>
        /// <param name="sPath">Директория временного хранилища</param>
        public void SaveAs(String sPath)
        {
            // Writes the assembly document to the given path.
            m_tfDoc.SaveAs(sPath);
        }

        /// <summary>
        /// Рисование граф. знаков
        /// </summary>
        /// <param name="idfh">Заголовок</param>
        /// <param name="idfo">Указатель на класс IDFBoardOutline</param>
        /// <param name="idfdh">Указатель на класс IDFDrilledHoles</param>
        /// <param name="idfp">Указатель на класс IDFPlacement</param>
        /// <param name="idfe">Указатель на класс IDFElectrical</param>
        /// <param name="mFont">Шрифт для выводимого текста</param>
        /// <param name="idfat">Указатель на класс IDFAssemblageTable</param>
        public void DrawElementMark(IDFHeader idfh,
                                    IDFBoardOutline idfo, IDFDrilledHoles idfdh,
                                    IDFPlacement idfp, IDFElectrical idfe,
                                    System.Drawing.Font mFont, IDFAssemblageTable idfat, bool bPartName)
        {
            // Extrudes reference-designator text for each placement record, using the first
            // placement method that succeeds.
            if (!m_dlg.bIsWork)
                return;

            // Единицы измерения дюйм или мм
            double convertToMeter;
            // Same 0.0254 factor for Mills; the placement helpers return coordinates before this
            // scaling.
            if (idfh.Units == UnitsDefenition.Mills)
            {
                convertToMeter = 0.0254;
            }
            else
            {
                convertToMeter = 1;
            }

            m_dlg.OutText = Strings.IDS_CreatingPlateItemNames;

            m_tfDoc.BeginChanges(Strings.IDS_CreatingPlateItemNames);

            double x, y, angle;
            //Зеркальная плоскость
            var tfMirror = new ParallelPlaneWorkplane(m_tfDoc);
            // Bottom-side labels use a plane parallel to the main one, then moved down by the
            // board thickness and turned 180° about Y.
            tfMirror.BasePlane = m_tfWorkPlane.Geometry.Plane;
            tfMirror.Offset = 0;
            // The move comes before the rotation within one group, so the plane ends at z =
            // −thickness, facing the underside.
            TransformationGroup atomar_tr = tfMirror.Transformations.AddBaseTransfGroup();
            atomar_tr.AddMoveTransf(TransformationCoordinate.Z, -convertToMeter * idfo.Thickness);
            atomar_tr.AddRotateTransf(TransformationCoordinate.Y, 180);

            // The mirror plane gets its own page so bottom-side label nodes do not land on the top
            // outline page.
            Page tf_page = new Page(m_tfDoc);
            tfMirror.Page = tf_page;

            LineText text;
            FreeNode node;
            TextProfile profile2;
            ThickenExtrusion extr;

            //Получаем белый материал маркировки
            var whiteMaterial = GetMarkingMaterial();

            // Only records with a Reference designator get a label; the others are skipped.
            if (idfp.Nodes != null)
            {
                for (int i = 0; i < idfp.Nodes.Length; i++)
                {
                    if (m_dlg.bIsWork)
                    {
                        if (idfp.Nodes[i].Reference == ReferenceDesignator.Reference)
                        {
                            // Bottom-side labels go on the mirrored plane. Its X axis is reversed
                            // by the 180° turn, so X is negated below.
                            tf_page = idfp.Nodes[i].BoardSide == BoardSide.Top ?
                                m_tfWorkPlane.Page : tfMirror.Page;
                            // Order of attempts: position of the placed 3D fragment, then outline
                            // and holes, then drill holes alone, and finally the raw placement
                            // point.
                            if (GetNodePlacement3D(idfh, idfp.Nodes[i], idfat, out x, out y, out angle, bPartName))
                            {
                                node = new FreeNode(m_tfDoc);
                                node.Page = tf_page;
                                // On the mirrored plane the X axis is reversed by the 180° turn,
                                // so X is negated to keep the label over the part. Example: x = 10
                                // on the bottom side becomes −10.
                                node.X = (idfp.Nodes[i].BoardSide == BoardSide.Top ? convertToMeter : -convertToMeter) * x + 0;
                                node.Y = convertToMeter * y + 0;
                            }
                            else
                                if (GetNodePlacementDefault(idfh,
                                                            idfp.Nodes[i], idfdh,
                                                            idfe, out x, out y, out angle))
                            {
                                node = new FreeNode(m_tfDoc);
                                node.Page = tf_page;
                                node.X = (idfp.Nodes[i].BoardSide == BoardSide.Top ? convertToMeter : -convertToMeter) * x + 0;
                                node.Y = convertToMeter * y + 0;
                            }
                            else
                                if (GetNodePlacementByDrilledHoles(idfp.Nodes[i], idfdh, idfp.Nodes[i].UserReference,
                                                                    out x, out y, out angle))
                            {
                                node = new FreeNode(m_tfDoc);
                                node.Page = tf_page;
                                node.X = (idfp.Nodes[i].BoardSide == BoardSide.Top ? convertToMeter : -convertToMeter) * x + 0;
                                node.Y = convertToMeter * y + 0;
                            }
                            else
                            {
                                // Last fallback: the label sits on the raw placement point,
                                // keeping the angle left by the failed helpers (0).
                                node = new FreeNode(m_tfDoc);
                                node.Page = tf_page;
                                node.X = (idfp.Nodes[i].BoardSide == BoardSide.Top ? convertToMeter : -convertToMeter) * idfp.Nodes[i].x + 0;
                                node.Y = convertToMeter * idfp.Nodes[i].y + 0;
                            }

                            // Text is centred horizontally on the node and sits on its baseline,
                            // so the node marks the middle of the label's baseline.
                            text = new LineText(m_tfDoc);
                            text.Page = tf_page;
                            text.TextValue = idfp.Nodes[i].UserReference;
                            text.Node = node;
                            text.VerticalAlignment = TextVerticalAlignment.Baseline;
                            text.HorizontalAlignment = TextHorizontalAlignment.Center;
                            // angle is 0 or 90 from the helpers: horizontal labels over wide
                            // parts, vertical ones beside tall parts.
                            text.Angle = angle;
                            // Font size is scaled by 0.1. Example: a 12 pt font gives size 1.2.
                            text.FontStyle.Size = 0.1 * mFont.Size;
                            text.FontStyle.FontName = mFont.FontFamily.Name;
                            text.FontStyle.Bold = mFont.Bold;
                            text.FontStyle.Italic = mFont.Italic;

                            // The text becomes a profile on the plane that matches the side: main
                            // workplane for top, mirror plane for bottom.
                            profile2 = new TextProfile(m_tfDoc);
                            profile2.Text = text;
                            profile2.WorkSurface = idfp.Nodes[i].BoardSide == BoardSide.Top ? (WorkSurface)m_tfWorkPlane : tfMirror;

                            extr = new ThickenExtrusion(m_tfDoc);

                            // Text that does not form a closed sheet is extruded from its wire
                            // contour.
                            if (profile2.Geometry.SheetContour == null)
                            {
                                extr.Profile.Add(profile2.Geometry.WireContour);
                            }
                            else
                            {
                                extr.Profile.Add(profile2.Geometry.SheetContour);
                            }

                            double markingPartOnTopHeightFactor = 0.05;
                            // Raised by 5% of the scaled thickness, or of 1 when thickness is not
                            // positive. Example: thickness 1.6 mm gives 0.08.
                            extr.ForwardLength = convertToMeter * (idfo.Thickness > 0 ? idfo.Thickness : 1) * markingPartOnTopHeightFactor;
                            extr.Reverse = false;
                            extr.Material = whiteMaterial;
                        }
                    }
                }
            }

            m_dlg.ProgressBar.Value++;
            System.Windows.Forms.Application.DoEvents();

            m_tfDoc.EndChanges();
        }

        /// <summary>
        /// Рисование тек. названия на плате
        /// </summary>
        /// <param name="idfh">Заголовок</param>
        /// <param name="idfo">Указатель на класс IDFBoardOutline</param>
        /// <param name="mFont">Шрифт для выводимого текста</param>
        public void DrawPlateMark(IDFHeader idfh, IDFBoardOutline idfo, System.Drawing.Font mFont)
        {
            // Places the board name near the top-left of the outline and extrudes it. idfo.Nodes
            // must hold at least one node.
            if (!m_dlg.bIsWork)
                return;

            // Единицы измерения дюйм или мм
            double convertToMeter = 1;
            if (idfh.Units == UnitsDefenition.Mills)
            {
                convertToMeter = 0.0254; //Коффициент преобразования в метры
            }

            m_dlg.OutText = Strings.IDS_CreateBoardDesignation;

            //Находим координаты для вывода названия
            double xMin, xMax, yMin, yMax, xLeftmost, yLeftmost;

            // xMin is the X of the topmost point (smallest X among equally top points), not the
            // overall minimum X.
            xMax = xMin = idfo.Nodes[0].x;
            yMax = yMin = idfo.Nodes[0].y;

            // xLeftmost holds the smallest X seen, and yLeftmost the Y of that leftmost point.
            xLeftmost = xMax;
            yLeftmost = yMax;

            for (int i = 1; i < idfo.Nodes.Length; i++)
            {
                // Smallest X wins; on equal X the point with larger Y replaces it.
                if ((xLeftmost >= idfo.Nodes[i].x && yLeftmost < idfo.Nodes[i].y) ||
                    xLeftmost > idfo.Nodes[i].x)
                {
                    xLeftmost = idfo.Nodes[i].x;
                    yLeftmost = idfo.Nodes[i].y;
                }

                // yMin and xMax track the plain minimum Y and maximum X.
                if (yMin > idfo.Nodes[i].y)
                {
                    yMin = idfo.Nodes[i].y;
                }

                if (xMax < idfo.Nodes[i].x)
                {
                    xMax = idfo.Nodes[i].x;
                }

                // A higher point, or an equally high point further left, updates both yMax and
                // xMin.
                if ((yMax <= idfo.Nodes[i].y && xMin > idfo.Nodes[i].x) ||
                    yMax < idfo.Nodes[i].y)
                {
                    yMax = idfo.Nodes[i].y;
                    xMin = idfo.Nodes[i].x;
                }
            }

            m_tfDoc.BeginChanges(Strings.IDS_CreatingPlateName);

            // Белый материал для текста маркировки
            var boardMarkingMaterial = GetMarkingMaterial();

            //Выводим название
            FreeNode node = new FreeNode(m_tfDoc);
            node.Page = m_tfWorkPlane.Page;
            // The label is inset 1/20 of the spans from the top-left. Example with outline
            // (0,0),(100,0),(100,50),(0,50): xMin 0, yMax 50, xLeftmost 0, xMax 100, yMin 0, so
            // the point is (5, 47.5) before scaling.
            node.X = xMin * convertToMeter + (xMax - xLeftmost) / 20 * convertToMeter;
            node.Y = yMax * convertToMeter - (yMax - yMin) / 20 * convertToMeter;

            LineText text = new LineText(m_tfDoc);
            text.Page = m_tfWorkPlane.Page;
            // The text is the header's board name, drawn on the main workplane page.
            text.TextValue = idfh.Name;
            text.Node = node;
            text.VerticalAlignment = TextVerticalAlignment.Baseline;
            text.FontStyle.Size = 0.1 * mFont.Size;
            text.FontStyle.FontName = mFont.FontFamily.Name;
            text.FontStyle.Bold = mFont.Bold;
            text.FontStyle.Italic = mFont.Italic;

            TextProfile profileName = new TextProfile(m_tfDoc);
            profileName.Text = text;
            profileName.WorkSurface = m_tfWorkPlane;

            ThickenExtrusion extrName = new ThickenExtrusion(m_tfDoc);

            // Falls back to the wire contour when the name text does not produce a closed sheet.
            if (profileName.Geometry.SheetContour == null)
            {
                extrName.Profile.Add(profileName.Geometry.WireContour);
            }
            else
            {
                extrName.Profile.Add(profileName.Geometry.SheetContour);
            }

            var markTopHeightFactor = 0.05;
            // Same 5% height rule as the element labels, with 1 used when the thickness is not
            // positive.
            extrName.ForwardLength = convertToMeter * (idfo.Thickness > 0 ? idfo.Thickness : 1) * markTopHeightFactor;
            extrName.Material = boardMarkingMaterial;
            m_tfDoc.EndChanges();
            m_dlg.ProgressBar.Value++;

            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Вычисление приближ. позиции по сверлам (для компонентов имеющих сверла с атрибутом Reference)
        /// </summary>
        /// <param name="idfpn">Конкретный элемент расстановки</param>
        /// <param name="idfdh">Указатель на класс IDFDrilledHoles</param>
        /// <param name="sName">Обращение к компоненту по его имени</param>
        /// <param name="x">Выходное значение координаты х</param>
        /// <param name="y">Выходное значение координаты у</param>
        /// <param name="angle">Выходное значение угла</param>
        protected bool GetNodePlacementByDrilledHoles(IDFPlacementNode idfpn, IDFDrilledHoles idfdh,
                                                      String sName,
                                                      out double x, out double y, out double angle)
        {
            // Outputs are zero when the method returns false.
            x = y = angle = 0;

            // Without a drill-hole list no position can be derived, so the caller tries the next
            // method.
            if (idfdh.Nodes == null)
                return false;

            ArrayList pHoles = new ArrayList();

            // Only holes associated with a Reference whose reference name equals sName are used to
            // find this part.
            for (int i = 0; i < idfdh.Nodes.Length; i++)
            {
                if (idfdh.Nodes[i].AssociatedPart == AssociatedPart.Reference &&
                     idfdh.Nodes[i].ReferenceAssociatedPart == sName)
                {
                    pHoles.Add(idfdh.Nodes[i]);
                }
            }
            if (pHoles.Count == 0)
                return false;

            // Bounding box and largest diameter of the matched holes, in IDF units.
            IDFDrilledHoleNode node = (IDFDrilledHoleNode)pHoles[0];

            double xMin, xMax, yMin, yMax, diameter;

            xMax = xMin = node.x;
            yMax = yMin = node.y;

            diameter = node.Diameter;
            for (int i = 1; i < pHoles.Count; i++)
            {
                node = (IDFDrilledHoleNode)pHoles[i];

                if (xMin > node.x)
                    xMin = node.x;

                if (xMax < node.x)
                    xMax = node.x;

                if (yMin > node.y)
                    yMin = node.y;

                if (yMax < node.y)
                    yMax = node.y;

                // The largest diameter sets how far the label is pushed away from the holes.
                if (diameter < node.Diameter)
                    diameter = node.Diameter;
            }

            double dX = Math.Abs(xMax - xMin);
            double dY = Math.Abs(yMax - yMin);

            // Wide hole groups get a horizontal label centred above the box. Example: holes (0,0)
            // and (10,0), diameter 1, give (5, 0.5) and angle 0.
            if (dX >= dY)
            {
                x = (xMin + xMax) / 2.0;
                y = yMax + diameter / 2.0;
                angle = 0;
            }
            else
            {
                // Tall hole groups get a vertical label beside them, at xMin for top or xMax for
                // bottom, minus half the diameter in both cases.
                x = (idfpn.BoardSide == BoardSide.Top ? xMin : xMax) - diameter / 2.0;
                y = (yMin + yMax) / 2.0;
                angle = 90;
            }

            return true;
        }

        /// <summary>
        /// Вычисление приближ. позиции по расстановке
        /// </summary>
        /// <param name="idfh">Заголовок</param>
        /// <param name="idfpn">Конкретный элемент расстановки</param>
        /// <param name="idfe">Указатель на класс IDFElectrical</param>
        /// <param name="x">Выходное значение координаты х</param>
        /// <param name="y">Выходное значение координаты у</param>
        /// <param name="angle">Выходное значение угла</param>
        protected bool GetNodePlacementByPlacement(IDFHeader idfh, IDFPlacementNode idfpn, IDFElectrical idfe,
                                         out double x, out double y, out double angle)
        {
            // Starts from the placement point and adds an offset from the part outline, rotated
            // into board orientation.
            x = idfpn.x;
            y = idfpn.y;
            angle = 0;

            double x1 = 0;
            double y1 = 0;
            double xLeft, xRight, yUp, yDown;
            double scale;

            IDFElectricalNode currentFile;

            // Fails when the part number has no electrical outline, which leaves x and y at the
            // raw placement point.
            if (!idfe.FindNode(idfpn.PartNumber, out currentFile))
                return false;

            // Same units give scale 1; a Millimeters header uses 0.0254, otherwise 39.37.
            if (idfh.Units == currentFile.Units)
            {
                scale = 1;
            }
            else
            {
                if (idfh.Units == UnitsDefenition.Millimeters)
                {
                    scale = 0.0254;
                }
                else
                {
                    scale = 39.37;
                }
            }

            // An outline with no nodes returns false before Nodes[0] is read.
            if (currentFile.Nodes.Length == 0)
                return false;

            double angleRad;
            // Top parts get an extra −π. Example at RotationAngle 0: top gives cos −1, sin 0, so
            // (x, y) stays (x, y); bottom gives cos 1, so it maps to (−x, −y).
            if (idfpn.BoardSide == BoardSide.Top)
            {
                angleRad = (-Math.PI) - Math.PI * idfpn.RotationAngle / 180.0;
            }
            else
            {
                angleRad = (-Math.PI) * idfpn.RotationAngle / 180.0;
            }
            // Both extents start at the first rotated node, so the loop only widens the box.
            xLeft = xRight = -currentFile.Nodes[0].x * Math.Cos(angleRad) - currentFile.Nodes[0].y * Math.Sin(angleRad);

            yDown = yUp = currentFile.Nodes[0].x * Math.Sin(angleRad) - currentFile.Nodes[0].y * Math.Cos(angleRad);

            for (int i = 0; i < currentFile.Nodes.Length; i++)
            {
                x1 = -currentFile.Nodes[i].x * Math.Cos(angleRad) - currentFile.Nodes[i].y * Math.Sin(angleRad);
                y1 = currentFile.Nodes[i].x * Math.Sin(angleRad) - currentFile.Nodes[i].y * Math.Cos(angleRad);

                if (xLeft > x1)
                    xLeft = x1;

                if (xRight < x1)
                    xRight = x1;

                if (yDown > y1)
                    yDown = y1;

                if (yUp < y1)
                    yUp = y1;
            }

            // The shape of the box picks the layout: wide gives a label above the outline, tall
            // gives one beside it.
            double dX = Math.Abs(xRight - xLeft);
            double dY = Math.Abs(yUp - yDown);

            if (dX >= dY)
            {
                x = x + scale * (xLeft + xRight) / 2.0;
                y = y + scale * yUp;
                angle = 0;
            }
            else
            {
                // Top-side labels sit at the left edge and bottom-side ones at the right edge,
                // matching the X flip of the mirror plane.
                x = x + scale * (idfpn.BoardSide == BoardSide.Top ? xLeft : xRight);
                y = y + scale * (yDown + yUp) / 2.0;
                angle = 90;
            }

            return true;
        }

        /// <summary>
        /// Вычисление приближ. позиции по умолчанию (если есть перемычка, то по ней, если нет, то самая высокая точка)
        /// </summary>
        /// <param name="idfh">Заголовок</param>
        /// <param name="idfpn">Конкретный элемент расстановки</param>
        /// <param name="idfdh">Указатель на класс IDFDrilledHoles</param>
        /// <param name="idfe">Указатель на класс IDFElectrical</param>
        /// <param name="x">Выходное значение координаты х</param>
        /// <param name="y">Выходное значение координаты у</param>
        /// <param name="angle">Выходное значение угла</param>
        protected bool GetNodePlacementDefault(IDFHeader idfh, IDFPlacementNode idfpn,
                                               IDFDrilledHoles idfdh, IDFElectrical idfe,
                                               out double x, out double y, out double angle)
        {
            // Like GetNodePlacementByPlacement, but it also widens the box with this part's
            // reference holes and handles two-node circular outlines.
            x = idfpn.x;
            y = idfpn.y;
            angle = 0;

            double x1 = 0;
            double y1 = 0;
            double xRight = 0;
            double xLeft = 0;
            double yUp = 0;
            double yDown = 0;
            double scale;
            // Set only when a hole lies outside the outline box; it decides whether half the
            // largest hole diameter is added as clearance.
            bool bIsDPPresent = false;

            IDFElectricalNode currentFile;

            // A missing electrical outline returns false so DrawElementMark falls back to the
            // drill-hole method.
            if (!idfe.FindNode(idfpn.PartNumber, out currentFile))
                return false;

            if (idfh.Units == currentFile.Units)
            {
                scale = 1;
            }
            else
            {
                if (idfh.Units == UnitsDefenition.Millimeters)
                {
                    scale = 0.0254;
                }
                else
                {
                    scale = 39.37;
                }
            }

            // A two-node outline whose second node has angle 360 is a circle: node 0 is the centre
            // and node 1 is on the edge.
            if (currentFile.Nodes.Length == 2) //условие сравнения для компонент с „компоновкой“: MSW3X4.PKG
            {
                // For a two-node outline that is not a circle, every extent stays 0, so only holes
                // can shape the box.
                if (currentFile.Nodes[1].IncludeAngle == 360)
                {
                    double radius = Math.Sqrt((currentFile.Nodes[0].x - currentFile.Nodes[1].x) * (currentFile.Nodes[0].x - currentFile.Nodes[1].x) +
                                        (currentFile.Nodes[0].y - currentFile.Nodes[1].y) * (currentFile.Nodes[0].y - currentFile.Nodes[1].y));

                    xLeft = currentFile.Nodes[0].x - radius;
                    yUp = currentFile.Nodes[0].y + radius;

                    // The point is moved in advance to the circle's left edge and up by one
                    // radius; the shared code below then adds its own offset to this moved point.
                    x = x + scale * xLeft;
                    y = y + scale * (yDown + radius);
                }
            }
            else
            {

                // Same rotation rule and bounding box as GetNodePlacementByPlacement.
                double angleRad;
                if (idfpn.BoardSide == BoardSide.Top)
                {
                    angleRad = (-Math.PI) - Math.PI * idfpn.RotationAngle / 180.0;
                }
                else
                {
                    angleRad = (-Math.PI) * idfpn.RotationAngle / 180.0;
                }
                xLeft = xRight = -currentFile.Nodes[0].x * Math.Cos(angleRad) - currentFile.Nodes[0].y * Math.Sin(angleRad);

                yDown = yUp = currentFile.Nodes[0].x * Math.Sin(angleRad) - currentFile.Nodes[0].y * Math.Cos(angleRad);

                // находим координаты самой левой, самой низкой, самой правой и самой высокой точек
                for (int i = 0; i < currentFile.Nodes.Length; i++)
                {
                    x1 = -currentFile.Nodes[i].x * Math.Cos(angleRad) - currentFile.Nodes[i].y * Math.Sin(angleRad);
                    y1 = currentFile.Nodes[i].x * Math.Sin(angleRad) - currentFile.Nodes[i].y * Math.Cos(angleRad);

                    if (xLeft > x1)
                        xLeft = x1;

                    if (xRight < x1)
                        xRight = x1;

                    if (yDown > y1)
                        yDown = y1;

                    if (yUp < y1)
                        yUp = y1;
                }

            }

            // Reference holes of this part, matched by its user reference.
            ArrayList pHoles = new ArrayList();

            double maxDiameter = 0;

            // A missing hole list is allowed here and leaves the outline box as it is.
            if (idfdh.Nodes != null)
            {
                //выборка сверл с атрибутом Reference и именем компонента
                for (int i = 0; i < idfdh.Nodes.Length; i++)
                {
                    if (idfdh.Nodes[i].AssociatedPart == AssociatedPart.Reference &&
                         idfdh.Nodes[i].ReferenceAssociatedPart == idfpn.UserReference)
                    {
                        pHoles.Add(idfdh.Nodes[i]);
                    }
                }
            }
            // Holes are taken relative to the current x and y, so they extend the outline box in
            // the same offset frame.
            if (pHoles.Count != 0)
            {
                for (int i = 0; i < pHoles.Count; i++)
                {
                    IDFDrilledHoleNode drillHole = (IDFDrilledHoleNode)pHoles[i];
                    // Each side is pushed out only when a hole lies beyond it, and that also marks
                    // bIsDPPresent.
                    if (xLeft > drillHole.x - x)
                    {
                        bIsDPPresent = true;
                        xLeft = drillHole.x - x;
                    }

                    if (xRight < drillHole.x - x)
                    {
                        bIsDPPresent = true;
                        xRight = drillHole.x - x;
                    }

                    if (yDown > drillHole.y - y)
                    {
                        bIsDPPresent = true;
                        yDown = drillHole.y - y;
                    }

                    if (yUp < drillHole.y - y)
                    {
                        bIsDPPresent = true;
                        yUp = drillHole.y - y;
                    }

                    // The largest diameter among the matched holes is kept, whether or not that
                    // hole widened the box.
                    if (maxDiameter < drillHole.Diameter)
                        maxDiameter = drillHole.Diameter;
                }
            }

            // Wide boxes get a horizontal label above and tall ones a vertical label beside, as in
            // GetNodePlacementByPlacement.
            double dX = Math.Abs(xRight - xLeft);
            double dY = Math.Abs(yUp - yDown);

            if (dX >= dY)
            {
                x = x + scale * (xLeft + xRight) / 2.0;
                // The hole clearance maxDiameter/2 is added without the unit scale, unlike the
                // outline extents.
                y = y + (scale * yUp + (bIsDPPresent ? maxDiameter / 2.0 : 0));
                angle = 0;
            }
            else
            {
                // The clearance is subtracted on the left for top and the right for bottom alike.
                x = x + (scale * (idfpn.BoardSide == BoardSide.Top ? xLeft : xRight) -
                         (bIsDPPresent ? maxDiameter / 2.0 : 0));
                y = y + scale * (yDown + yUp) / 2.0;
                angle = 90;
            }

            return true;
        }

        /// <summary>
        /// Вычисление 3-ед. позиции (X-Y-OZ плоскости)
        /// </summary>
        /// <param name="idfh">Заголовок</param>
        /// <param name="idfpn">Конкретный элемент расстановки</param>
        /// <param name="idfat">Указатель на массив распределения сборки</param>
        /// <param name="x">Выходное значение координаты х</param>
        /// <param name="y">Выходное значение координаты у</param>
        /// <param name="angle">Выходное значение угла</param>
        protected bool GetNodePlacement3D(IDFHeader idfh,
                                          IDFPlacementNode idfpn, IDFAssemblageTable idfat,
                                          out double x, out double y, out double angle, bool bPartName)
        {
            IDFAssemblageElement element;
            ReferenceNode3D node3D;

            double scale;
            // Reads back the position of a fragment placed by DrawPlacement. The scale is 1000 for
            // millimetre headers and 1000/0.0254 for Mills, so after DrawElementMark multiplies by
            // 0.0254 both give a net factor of 1000.
            if (idfh.Units == UnitsDefenition.Mills)
            {
                scale = 1000.0 / 0.0254;
            }
            else
            {
                scale = 1000; // m -> mm
            }

            // The angle is always 0 here, so labels placed from 3D positions are horizontal.
            x = y = 0;
            angle = 0;
            //Находим element
            if (!idfat.FindNode(bPartName ? idfpn.PartNumber : idfpn.PackageName, out element, bPartName))
                return false;

            //Есть ли в библиотеке
            if (!element.IsLibFounded && !element.IsFounded)
                return false;

            // Every 3D node in the document is scanned; only reference nodes are candidates.
            var allFragments = Document3D.GetNodes3D(m_tfDoc);

            foreach (Node3D tfFragment in allFragments)
            {
                try
                {
                    // Any exception while reading a node, such as a missing owner, skips that
                    // node.
                    node3D = tfFragment as ReferenceNode3D;
                    if (node3D == null)
                        continue;

                    // Matched by owner name against the user reference, which DrawPlacement used
                    // as the fragment name for Reference designators.
                    if (node3D.Owner.Name == idfpn.UserReference)
                    {
                        // The coordinates are negated to undo the negated move in DrawPlacement.
                        // Example: point X −0.05 with scale 1000 gives x = 50.
                        x = (-scale * node3D.Geometry.Point.X);
                        y = (-scale * node3D.Geometry.Point.Y);
                        return true;
                    }
                }
                catch
                {
                }
            }

            // No matching fragment means false, and DrawElementMark then tries the outline-based
            // method.
            return false;
        }
    }
}
