/*
 * Creates plant parts from PCF models that were already read, working through the input files one
 * at a time in input order. For each file that read successfully or partially, it first sets the
 * shared PCFSetting.CurrentPCFSetting, then handles each model: line group and unit setup, part
 * creation, flange direction correction, then connection. CreatParts fills each model's
 * CompObjectDictionary with component-to-object ids, and the later steps look components up in it.
 * Progress events for each file and each model are raised through the event manager. Translation
 * stops early if the manager reports cancellation.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PCFIn;
using Autodesk.ProcessPower.PnP3dPipeRouting;
using static PCFIn.PCFInLogger;
using Autodesk.ProcessPower.PnPCommonDbx;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.ProjectManager;
using System.Diagnostics.CodeAnalysis;
using Pipe = Autodesk.ProcessPower.Iso.Data.Pipe;

namespace PCFIn
{
    /// <summary>
    /// This class will read the PCF file and create parts.
    /// </summary>
    class TranslateHelper
    {
        /// <summary>
        /// End type value that marks a flanged port face, compared against port end types in
        /// CorrectFlangeDirection.
        /// </summary>
        private const string FL = "FL";

        /// <summary>
        /// Attribute key holding the tag text that AddTag splits into tag fields.
        /// </summary>
        private const string TAG = "TAG";

        /// <summary>
        /// A list of file which have been translated.
        /// </summary>
        public List<string> TranslatedFiles { get; set; }

        /// <summary>
        /// The Manager object which will launch event.
        /// </summary>
        PCFINEventManager m_manager;

        /// <summary>
        /// The file list which will be translated.
        /// </summary>
        StringCollection m_inputFiles;


        /// <summary>
        /// These three maps are keyed by PCF file path and are shared with the caller, which filled
        /// them while reading the files.
        /// </summary>
        Dictionary<string, List<string>> m_SpecsPerPCF;
        Dictionary<string, List<PCFModel>> m_ModelsPerPCF;
        Dictionary<string, ReadPCFFileResult> m_readPCFFileResults;

        /// <summary>
        /// Files still to be translated, with the next file on top.
        /// </summary>
        Stack<string> m_FileStack;
        
        /// <summary>
        /// Reset to the current global tolerance before each file is translated.
        /// </summary>
        public static Tolerance PCFINTolerance { get; set; } = Tolerance.Global;
        /// <summary>
        /// The file count in the input file list.
        /// </summary>
        public int FileCount
        {
            get
            {
                // TranslationDetail divides by this value, but it runs only while the stack is
                // non-empty, so it never sees zero.
                if (m_inputFiles == null) return 0;
                return m_inputFiles.Count;
            }
        }

        public TranslateHelper(PCFINEventManager manager, StringCollection inputFiles, 
            Dictionary<string, List<string>> SpecsPerPCF, Dictionary<string, List<PCFModel>> ModelsPerPCF, Dictionary<string, ReadPCFFileResult> readPCFFileResults)
        {
            m_manager = manager;
            m_inputFiles = inputFiles;
            m_SpecsPerPCF = SpecsPerPCF;
            m_ModelsPerPCF = ModelsPerPCF;
            m_readPCFFileResults = readPCFFileResults;

            var fileCount = m_inputFiles.Count;

            m_FileStack = new Stack<string>();
            // Pushing in reverse makes files pop in input order: [a, b, c] is pushed as c, b, a,
            // so a pops first.
            for (int i = fileCount - 1; i >= 0; i--)
                m_FileStack.Push(m_inputFiles[i]);

            TranslatedFiles = new List<string>();
        }

        /// <summary>
        /// This function will read PCF file and translate it to P&ID part.
        /// </summary>
        public void Translate()
        {
            FetchPCFToTranslate();
        }

        public void FetchPCFToTranslate()
        {
            // Cancellation drops all remaining files, so they are never added to TranslatedFiles.
            if (m_manager.BeCanceled)
            {
                m_FileStack.Clear();
                return;
            }

            if (m_FileStack.Count == 0)
            {
                return;
            }

            PCFINTolerance = Tolerance.Global;

            // The success flag is ignored, so a skipped or failed file does not stop the files
            // after it.
            TranslationDetail();

            // Recurses once per file, so the call depth grows with the number of input files.
            FetchPCFToTranslate();
        }

        /// <summary>
        /// For each flange that was created, it looks at the created neighbours it touches, other
        /// than connectors. Based on the end types of the facing ports and the neighbour's kind, it
        /// reverses the flange or a neighbouring flange. It must run after CreatParts has filled
        /// CompObjectDictionary.
        /// </summary>
        private void CorrectFlangeDirection(PCFModel model)
        {
            if (model.Components == null || model.Components.Count() == 0)
            {
                return;
            }
            var dic = model.CompObjectDictionary;
            if (dic == null || dic.Count() == 0)
            {
                return;
            }

            var flangeComps = model.Components.Where(c => c.Model is IFlange);
            if (flangeComps == null || flangeComps.Count() == 0)
            {
                return;
            }

            foreach (var comp in flangeComps)
            {
                ObjectId flangeId;
                if (dic.TryGetValue(comp.Id, out flangeId) && flangeId.IsValid)
                {
                    IEnumerable<PCFComponent> connections = PartConnectionHelper.FindConnectedCompExceptConnector(model, comp);
                    if (connections == null)
                    {
                        continue;
                    }
                    // Neighbours without an object id are dropped because their ports cannot be
                    // read.
                    connections = connections.Where(c => dic.ContainsKey(c.Id));
                    if (connections.Count() == 1)
                    {
                        var conn = connections.ElementAt(0);
                        ObjectId connId;
                        if (dic.TryGetValue(conn.Id, out connId) && connId.IsValid)
                        {
                            PartPort flangePort;
                            PartPort connPort;
                            // Finds the flange's port and the neighbour's port where the two meet.
                            // If none are found, nothing is reversed.
                            if (Utils.GetConnectPorts(flangeId, connId, out flangePort, out connPort))
                            {
                                // Flange against flange: if the neighbour's facing port is not FL,
                                // the neighbour is reversed, and this flange is reversed too when
                                // its own facing port is also not FL.
                                if (conn.Model is IFlange)
                                {
                                    if (connPort.endType != FL)
                                    {
                                        if (flangePort.endType != FL)
                                        {
                                            PartAlignment.ReversePart(flangeId, comp);
                                            PartAlignment.ReversePart(connId, conn);
                                        }
                                        else
                                        {
                                            PartAlignment.ReversePart(connId, conn);
                                        }
                                    }
                                }
                                else if (conn.Model is FixedPipe)
                                {
                                    if (flangePort.endType != FL)
                                    {
                                        PartAlignment.ReversePart(flangeId, comp);
                                    }
                                }
                                else if (conn.Model is Pipe || conn.Model is Reducer || conn.Model is Elbow)
                                {
                                    // When a flange meets a pipe, reducer or elbow with its FL
                                    // face, it is reversed.
                                    if (flangePort.endType == FL)
                                    {
                                        PartAlignment.ReversePart(flangeId, comp);
                                    }
                                }
                                else if (connPort.endType == FL && flangePort.endType != FL)
                                {
                                    PartAlignment.ReversePart(flangeId, comp);
                                }
                            }
                        }
                    }
                    else if (connections.Count() == 2)
                    {
                        var conn1 = connections.ElementAt(0);
                        var conn2 = connections.ElementAt(1);
                        ObjectId conn1Id;
                        ObjectId conn2Id;
                        PartPort flangePort1;
                        PartPort flangePort2;
                        PartPort connPort1;
                        PartPort connPort2;
                        // Both neighbours must have valid ids and facing ports, otherwise the
                        // flange is left unchanged.
                        if (dic.TryGetValue(conn1.Id, out conn1Id) && conn1Id.IsValid && Utils.GetConnectPorts(flangeId, conn1Id, out flangePort1, out connPort1)
                         && dic.TryGetValue(conn2.Id, out conn2Id) && conn2Id.IsValid && Utils.GetConnectPorts(flangeId, conn2Id, out flangePort2, out connPort2))
                        {
                            bool needReverseFlange = false;
                            // Only the first FL side is checked. For example, if port1 faces a
                            // Pipe and is FL, the flange is reversed. So is it when conn1's port
                            // is not FL but conn2's port is.
                            if (flangePort1.endType == FL)
                            {
                                if ((connPort1.endType != FL && connPort2.endType == FL)
                                    || (!(conn1.Model is FixedPipe) && (conn1.Model is Pipe || conn1.Model is Reducer || conn1.Model is Elbow)))
                                {
                                    needReverseFlange = true;
                                }
                            }
                            else if (flangePort2.endType == FL)
                            {
                                if ((connPort1.endType == FL && connPort2.endType != FL)
                                   || (!(conn2.Model is FixedPipe) && (conn2.Model is Pipe || conn2.Model is Reducer || conn2.Model is Elbow)))
                                {
                                    needReverseFlange = true;
                                }
                            }

                            if (needReverseFlange)
                            {
                                PartAlignment.ReversePart(flangeId, comp);
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// To read PCF file and create P&ID parts using the information in file.
        /// </summary>
        private bool TranslationDetail()
        {
            // Counts the files already popped. With 4 files and 3 still on the stack, progress is
            // 1, and this call handles the second file.
            int progress = FileCount - m_FileStack.Count;
            var pcfFile = m_FileStack.Pop();
            // Recorded before any check, so skipped files are listed as translated too.
            TranslatedFiles.Add(pcfFile);
            
            // Files with no read result are skipped without logging anything here.
            if(!m_readPCFFileResults.ContainsKey(pcfFile))
            {
                return false;
            }

            var readResult = m_readPCFFileResults[pcfFile];
            switch (readResult)
            {
                case ReadPCFFileResult.Success:
                case ReadPCFFileResult.Partial:
                    {
                        // A summary already logged with a status other than OK skips part creation
                        // for this file.
                        if(Logger.SummaryLogDic.ContainsKey(pcfFile) 
                            && Logger.SummaryLogDic[pcfFile].Status != ImportStatus.OK)
                        {
                            return false;
                        }

                        // Each file gets an equal slice of 100. With 4 files and progress 1, the
                        // base is 25.
                        double progressBase = 100.0 * progress / FileCount;
                        int count = 0;
                        if (m_ModelsPerPCF.ContainsKey(pcfFile))
                        {
                            var models = m_ModelsPerPCF[pcfFile];
                            if (models != null)
                            {
                                // The first 20% of the file's slice is credited on entry. With 4
                                // files that is 5, so progress reaches 30.
                                double factor1 = 100.0 / FileCount * 0.2;
                                var progressValue = progressBase + factor1;

                                m_manager.RaiseEvent(null, new PCFIN_EventArgs(PCFINEventType.eUpdateFileProgress, new FileProgressData(pcfFile, ProgressType.eDoing, progressValue)));
                                m_manager.RaiseEvent(null, new PCFIN_EventArgs(PCFINEventType.eUpdateFileProgress, new PCFStatusData(pcfFile, ProgressType.eDoing)));


                                // Must be set before CollectWholePageInfo and CreatParts, which
                                // read and write this shared setting.
                                PCFSetting.CurrentPCFSetting = PCFSetting.SettingPerPCF[pcfFile];

                                var modelCount = models.Count;
                                for (int i = 0; i < modelCount; i++)
                                {
                                    var model = models[i];

                                 

                                    // The other 80% of the slice is split evenly between models.
                                    // With 4 files and 2 models, model i=1 starts 10 further on.
                                    double factor2 = 100.0 / FileCount * 0.8 * i / modelCount;
                                    
                                    // Sets the line number, line group and ND unit that CreatParts
                                    // and AddComponentAttributes use for this model.
                                    CollectWholePageInfo(pcfFile, model);

                                    int partCount = CreatParts(model);
                                    if (partCount > 0)
                                    {
                                        count += partCount;
                                    }

                                    // (0.0 + 1) is 1, so this is half of one model's share: 25 *
                                    // 0.8 / 2 * 0.5 = 5.
                                    double factor3 = 100.0 / FileCount * 0.8 * (0.0 + 1) / modelCount * 0.5;
                                    progressValue = progressBase + factor1 + factor2 + factor3;

                                    m_manager.RaiseEvent(null, new PCFIN_EventArgs(PCFINEventType.eUpdateFileProgress, new FileProgressData(pcfFile, ProgressType.eConnecting, progressValue)));
                                    if (i == 0)
                                    {
                                        m_manager.RaiseEvent(null, new PCFIN_EventArgs(PCFINEventType.eUpdateFileProgress, new PCFStatusData(pcfFile, ProgressType.eConnecting)));
                                    }

                                    // A failure in flange correction is only printed as a debug
                                    // message, and connecting still goes ahead.
                                    try
                                    {
                                        CorrectFlangeDirection(model);
                                    }
                                    catch (Exception e)
                                    {
                                        if (e != null)
                                        {
                                            Utils.PrintDebugMessage(e.ToString());
                                        }
                                    }

                                    // Runs after flange correction, so it sees any flanges that
                                    // were reversed.
                                    PartConnectionHelper.ConnectParts(model);

                                    // A whole model's share. With 4 files and 2 models, model i
                                    // ends at 25 + 5 + 10*i + 10, so the last model reaches 50.
                                    double factor4 = 100.0 / FileCount * 0.8 * (0.0 + 1) / modelCount * 1;
                                    progressValue = progressBase + factor1 + factor2 + factor4;

                                    m_manager.RaiseEvent(null, new PCFIN_EventArgs(PCFINEventType.eUpdateFileProgress, new FileProgressData(pcfFile, ProgressType.eConnecting, progressValue)));

                                    GC.Collect();
                                    GC.WaitForPendingFinalizers();
                                }

                                // Marks the file's slice complete. For the second of 4 files, that
                                // is 50.
                                var progressValue2 = progressBase + 100.0 / FileCount;
                                m_manager.RaiseEvent(null, new PCFIN_EventArgs(PCFINEventType.eUpdateFileProgress, new FileProgressData(pcfFile, ProgressType.eDone, progressValue2)));
                                m_manager.RaiseEvent(null, new PCFIN_EventArgs(PCFINEventType.eUpdateFileProgress, new PCFStatusData(pcfFile, ProgressType.eDone)));
                            }
                        }

                        // A file that produced no parts, including one with no model list, is
                        // logged as Failed with a no-parts message.
                        if (count == 0)
                        {
                            LogSummaryBlock summary = default(LogSummaryBlock);
                            summary.PCFFile = pcfFile;
                            summary.HasDetailedResult = false;
                            summary.Status = ImportStatus.Failed;
                            summary.Messages = new List<LogMessage>() { new LogMessage(Resource.LogNoPartsCreated, false) };



                            Logger.AddSummaryLog(pcfFile, summary);

                            return false;
                        }

                        return true;
                    }
                // Other read results are skipped without a summary being logged here.
                default:
                    return false;
            }
        }

        /// <summary>
        /// To collect all PCFModel info, and add to dictionary(LineGroup--LineNumber, Attribute).
        /// </summary>
        /// <param name="model">The PCF model.</param>
        private static bool CollectWholePageInfo(string pcfFile, PCFModel model)
        {
            // A null model leaves the shared setting unchanged. The caller ignores the return
            // value.
            if (model == null)
            {
                return false;

            }
            var lineNumber = model.LineNumber;
            PCFSetting.CurrentPCFSetting.LineNumber = lineNumber;
                       
            using (var tr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                
                // Finds or creates the line group for this line number inside a transaction on the
                // active drawing's database, and stores its id for AddComponentAttributes.
                PCFSetting.CurrentPCFSetting.LineGroupId = Utils.FindOrCreateLineGroup(Utils.GetDataLinksManager(), lineNumber, model);
                
                tr.Commit();
            }
            PCFSetting.CurrentPCFSetting.PCFFile = pcfFile;
            // Millimetres are the default when the model has no units block.
            var lineUnit = PCFUnits.mm;
            if(model.Units != null)
            {
                lineUnit = model.Units.Size.Unit;
            }
            
            PCFSetting.CurrentPCFSetting.NDUnit = lineUnit;

            return true;
        }


        /// <summary>
        /// To create P&ID parts for each component in PCF file.
        /// </summary>
        /// <param name="model">The PCF model.</param>
        private static int CreatParts(PCFModel model)
        {
            // Returns how many parts were created. Components for which the factory returns null
            // are skipped, are not counted and get no dictionary entry.
            int count = 0;
            foreach (var comp in model.Components)
            {
                if (comp.Model.ClassName == "REDUCER-ECCENTRIC")
                {
                    Port port = null;
                    var connects = PartConnectionHelper.FindConnectedCompExceptConnector(model, comp);
                    if (connects.Count > 0)
                    {
                        // Gets a port of an already connected neighbour for aligning the eccentric
                        // reducer. Without one, the reducer gets the plain alignment.
                        port = PartConnectionHelper.FindConnectedPortExceptConnector(model, comp, connects, model.CompObjectDictionary, out var _);
                    }

                    using (var part = PartFactory.GetFactory().Create(comp))
                    {
                        if (part != null)
                        {
                            count++;

                            if (port != null)
                            {
                                PartAlignment.AlignECCReducer(part, comp, port);
                            }
                            else
                            {
                                PartAlignment.AlignPart(part, comp);
                            }

                           var id = PartFactory.Append(part);
                            // Recorded right after appending, so later components and the
                            // connection steps can find this part's object id.
                            model.CompObjectDictionary.Add(comp.Id, id);

                            //Add tag to part.
                            AddTag(comp, id);

                            //Add component specific information to root component of part.
                            AddComponentAttributes(comp, id);
                        }
                    }
                }
                else
                {
                    using (var part = PartFactory.GetFactory().Create(comp))
                    {
                        if (part != null)
                        {
                            count++;

                            // Parts whose two ports coincide, in the PCF data or in the created
                            // part, are aligned using the whole model.
                            if (comp.IsTwoPortsOverlapped() || Utils.IsTwoPortsOverlapped(part))
                            {
                                PartAlignment.AlignPart(part, model, comp);
                            }

                            var eccReducers = PartConnectionHelper.FindConnectedCompExceptConnector(model, comp)
                                .Where(c => c.Model.ClassName == "REDUCER-ECCENTRIC");
                            // For a part next to eccentric reducers, if the lookup returns no
                            // single port but does return a port pair, the part's static ports
                            // with those names are matched to the pair and the part is moved onto
                            // them.
                            if (eccReducers.Count() > 0
                                && PartConnectionHelper.FindConnectedPortExceptConnector(model, comp, eccReducers, model.CompObjectDictionary, out var reducerPorts) == null
                                && reducerPorts.Item1 != null && reducerPorts.Item2 != null)
                            {
                                var partPort1 = part.FindPort(reducerPorts.Item1.Name, PortType.Static);
                                var partPort2 = part.FindPort(reducerPorts.Item2.Name, PortType.Static);
                                var alignMatrix = RoutingHelper.CalculateAlignMatrix(partPort1, partPort2, reducerPorts.Item1, reducerPorts.Item2);
                                part.TransformBy(alignMatrix);
                            }

                            // Dynamic port diameters are kept as read when the PCF ND unit name
                            // matches the project length unit name, ignoring case. Otherwise they
                            // are converted to the alternative nominal diameter.
                            bool bConvert2Default = PCFSetting.CurrentPCFSetting.NDUnit.ToString().ToLower() ==
                                Utils.CurrentProjectLengthUnit.ToString().ToLower();

                            // Each dynamic connection point becomes an extra port with a newly
                            // generated name, placed at that point.
                            foreach (IsoPoint3d dynamicPortPoint in comp.DynamicConnectionIsoPoints)
                            {
                                string portName = part.GenerateDynamicPortName(false);
                                NominalDiameter nd = new NominalDiameter(dynamicPortPoint.Diameter);

                                if (!bConvert2Default)
                                {
                                    nd = nd.GetAlternativeND(null);
                                }

                                string endType = dynamicPortPoint.ConnectionType;
                                // BW should be converted to BV
                                if (endType == "BW")
                                {
                                    endType = "BV";
                                }
                                Port port = new Port()
                                {
                                    Name = portName,
                                    Position = dynamicPortPoint.Point,
                                    EndType = endType,
                                    NominalDiameter = nd
                                };
                                part.AddPort(port);
                            }

                            // Appended only after all ports are added, so the stored id refers to
                            // the finished part.
                            var id = PartFactory.Append(part);
                            model.CompObjectDictionary.Add(comp.Id, id);

                            //Add tag to part.
                            AddTag(comp, id);

                            //Add component specific information to root component of part.
                            AddComponentAttributes(comp, id);
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Applies only when the component has a TAG attribute, and only if the part's class has a
        /// tag format in the project.
        /// </summary>
        private static void AddTag(PCFComponent pcfComp, ObjectId id)
        {
            var attrs = pcfComp.Model.Attributes;
            if (!attrs.AllKeys.Contains(TAG))
            {
                return;
            }

            var tag = attrs[TAG];
            var dlm = Utils.GetDataLinksManager();

            //To see if we have tag format in P&ID.
            var db = dlm.GetPnPDatabase();
            var partFamilyId = dlm.GetObjectClassname(id);
            var tableStyle = db.Tables[partFamilyId];
            if (tableStyle == null)
            {
                return;
            }

            var tagFormatName = tableStyle.GetTableAttributeValue("TagFormatName");
            Utils.P3dProject.GetTagFormat(tagFormatName, out string tagFormatString, out string _);
            if (string.IsNullOrEmpty(tagFormatString))
            {
                return;
            }

            // Splits the tag text into field values by the tag format. If no fields come back,
            // nothing is set.
            Autodesk.ProcessPower.PnPCommonDbx.FormatField[] formatFields = new FormatToolsUtil().TokenizeValueAgainstFormatString(tagFormatString, tag, id, true);
            if (formatFields.Length ==0)
            {
                return;
            }

            StringCollection fieldNameStr = new StringCollection();
            StringCollection valueStr = new StringCollection();
            foreach (var formatField in formatFields)
            {
                fieldNameStr.Add(formatField.msPropertyName);
                valueStr.Add(formatField.msValue);
            }

            // Failures in SetProperties are swallowed, so a tag that cannot be set does not stop
            // part creation.
            try
            {
                dlm.SetProperties(id, fieldNameStr, valueStr);
            }
            catch(Exception)
            {

            }
        }

        //Add tracing spec & insulation spec info to root component.
        private static void AddComponentAttributes(PCFComponent pcfComp, ObjectId id)
        {
            //Add tracing spec & insulation spec info to root component.
            var dlm = Utils.GetDataLinksManager();
            // Reads the line group row chosen for the current model in CollectWholePageInfo.
            var table = dlm.GetPnPDatabase().Tables["P3dLineGroup"];
            if (table == null)
            {
                return;
            }
            var lineGroupRow = table.Rows.Find(PCFSetting.CurrentPCFSetting.LineGroupId);
            if (lineGroupRow == null)
            {
                return;
            }

            StringCollection fieldNameStr = new StringCollection();
            StringCollection valueStr = new StringCollection();

            // A title the component lacks is skipped, and the later titles in the list are still
            // checked.
            foreach (var (PCFTitle, Attribute) in propers)
            {

                //If the PCF file doesn't contain "TracingSpec"
                if (!pcfComp.Model.Attributes.AllKeys.Contains(PCFTitle))
                {
                    continue;
                }
                // Compared ignoring case. Only values that differ from the line group's value are
                // written to the part.
                var data = lineGroupRow[Attribute].ToString();
                var propertyValue = pcfComp.Model.Attributes[PCFTitle];
                if (string.Compare(data, propertyValue, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    //If the two spec is not the same, we have to update the data in the root component.
                    fieldNameStr.Add(Attribute);
                    valueStr.Add(propertyValue);
                }
            }

            try
            {
                // Each property written is then marked as acquired. Exceptions are swallowed so
                // that part creation continues.
                dlm.SetProperties(id, fieldNameStr, valueStr);

                var objectId = dlm.FindAcPpRowId(id);
                foreach (var propName in fieldNameStr)
                {
                    Utils.P3dProject.SetAcquisitionStatus(objectId, propName, AcquisitionStatus.Acquired);
                }
            }
            catch (Exception)
            {
                
            }

        }
        /// <summary>
        /// Maps PCF attribute keys to line group and part property names. A new pair added here is
        /// compared and copied by AddComponentAttributes without other changes.
        /// </summary>
        private static List<(string PCFTitle, string Attribute)> propers = new List<(string PCFTitle, string Attribute)>()
        {
            ("TRACING-SPEC", "TracingSpec"),
            ("INSULATION-SPEC", "InsulationSpec"),
        };
    }
}
