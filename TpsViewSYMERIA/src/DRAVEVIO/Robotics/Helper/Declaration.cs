/*
 * Holds the fixed names the plugin uses to address the robot program: routines, modules,
 * variables, data types, signals and a project folder. Each group is a nested class with a private
 * constructor, so its members are reached only as static fields. Variable entries are
 * RapidVariablePath objects built from a module name and a variable name, most in the module held
 * by RapidModule.Base; plain strings are used where only a name is needed. The fields are static
 * but not readonly, so assigning to one changes the name for every user in the process.
 */
namespace DRAVEVIO.Robotics.Helper 
{
    /// <summary>
    /// Summary description for Declaration.
    /// </summary>
    internal abstract class Declaration
    {
        internal class Routines
        {
            /// <summary>
            /// The private constructor prevents instances; these names are used only as static
            /// members.
            /// </summary>
            private Routines()
            { }

            internal static string GripperServiceRoutine = "MT_ServiceGripSequence";
            internal static string ServiceRoutineShell = "MT_SERVICE_SHELL";

        }

        internal class Settings
        {
            private Settings()
            {}

            /// <summary>
            /// A relative path; it is not joined with any home directory here.
            /// </summary>
            internal static string HomeProjectPath = "SYMERIA/Projects";

        }

        public class RapidModule
        {
            private RapidModule()
            { }
            
            internal static string Base = "MT_BASE";
            internal static string GripBase = "MT_GRIP_BASE";
            /// <summary>
            /// Several variables below, such as CurrentPart, HomeRunActive and MsgBtnPressed, use
            /// this module name instead of Base.
            /// </summary>
            internal static string Installed = "#SYS";
        }

        internal class VariablePath
        {
            private VariablePath()
            { }
            /// <summary>
            /// Each path passes an empty first argument, a module name from RapidModule and the
            /// variable name; changing a module constant changes every path built from it.
            /// </summary>
            internal static RapidVariablePath CycleTime = 
                new RapidVariablePath("", RapidModule.Base, "MT_nCycleTime");

            internal static RapidVariablePath CurrentPart =
                new RapidVariablePath("", RapidModule.Installed, "MT_pdCurrentPart");

            internal static RapidVariablePath ActiveStation =
                new RapidVariablePath("", RapidModule.Base, "MT_stActiveStation");

            internal static RapidVariablePath CycleTimeTrigger =
                new RapidVariablePath("", RapidModule.Base, "MT_bCycleTimeTrigger");

            internal static RapidVariablePath CellOpMode =
                new RapidVariablePath("", RapidModule.Base, "MT_nCellOpMode");

            internal static RapidVariablePath NextCycleIndex =
                new RapidVariablePath("", RapidModule.Base, "MT_nNextCycleGUI");

            internal static RapidVariablePath ManualSelectedPartData =
                new RapidVariablePath("", RapidModule.Base, "MT_pdManualPart");

            internal static RapidVariablePath CycleStatus =
                new RapidVariablePath("", RapidModule.Base, "MT_nCycleStatus");

            internal static RapidVariablePath EndOfCycle =
                new RapidVariablePath("", RapidModule.Base, "MT_nEndOfCycle");

            internal static RapidVariablePath GhostModeRequest =
                new RapidVariablePath("", RapidModule.Base, "MT_bGhostModeRequest");

            internal static RapidVariablePath GhostModeActive =
                new RapidVariablePath("", RapidModule.Base, "MT_bGhostModeActive");

            internal static RapidVariablePath CurrentCycleIndex =
                new RapidVariablePath("", RapidModule.Base, "MT_nCurrentCycle");

            /// <summary>
            /// A plain name rather than a RapidVariablePath, unlike IntCycleDataList below.
            /// </summary>
            internal static string CycleDataList = "MT_CycleList";

            internal static RapidVariablePath ServiceRoutineName =
                new RapidVariablePath("", RapidModule.Base, "MT_stServiceRoutine");

            internal static RapidVariablePath SetupRoutineName =
                new RapidVariablePath("", RapidModule.Base, "MT_stSetupRoutine");

            internal static string InfoVariableList = "MT_InfoView";

            internal static RapidVariablePath RunMenuData =
                new RapidVariablePath("", RapidModule.Base, "MT_mnRunMenuData");

            internal static RapidVariablePath ResetCycleCounter =
                new RapidVariablePath("", RapidModule.Base, "MT_bResetCycCnt");

            internal static RapidVariablePath TestMode =
                new RapidVariablePath("", RapidModule.Base, "MT_bTestMode");

            internal static RapidVariablePath LoggingMode =
                new RapidVariablePath("", RapidModule.Base, "MT_LogSection");

            /// <summary>
            /// This entry and the next use the GripBase module rather than Base.
            /// </summary>
            internal static RapidVariablePath GripperServiceSequence =
                new RapidVariablePath("", RapidModule.GripBase, "MT_stGrpSequence");

            internal static RapidVariablePath GripperUasOK =
                new RapidVariablePath("", RapidModule.GripBase, "MT_bGripperUAS_OK");

            internal static RapidVariablePath LastCycleIndex =
                new RapidVariablePath("", RapidModule.Base, "MT_nLastCycle");

            internal static RapidVariablePath PreSelectedCycleIndex =
                new RapidVariablePath("", RapidModule.Base, "MT_nPreSelectedCycleGUI");

            internal static RapidVariablePath PreviewNextCycleIndex =
                new RapidVariablePath("", RapidModule.Base, "MT_nPreviewNextCycle");

            internal static RapidVariablePath IntCycleDataList =
                new RapidVariablePath("", RapidModule.Base, "MT_InternalCycleList");

            internal static RapidVariablePath CycleDataChanged =
                new RapidVariablePath("", RapidModule.Base, "MT_bCycleDataChanged");

            internal static RapidVariablePath HomeRunActive =
                new RapidVariablePath("", RapidModule.Installed, "bMT_HomeRunActive");

            internal static RapidVariablePath GuiRunningHandshake =
                new RapidVariablePath("", RapidModule.Base, "MT_nGUIRunning");

            /// <summary>
            /// The only entry with a non-empty first argument.
            /// </summary>
            internal static RapidVariablePath InfoMessages =
                new RapidVariablePath("T_ROB1", RapidModule.Installed, "imsgGUI_Message");

            internal static RapidVariablePath MsgBtnPressed =
                new RapidVariablePath("", RapidModule.Installed, "MT_nMsgBtnPressed");
        }

        internal class DataType
        {
            private DataType() { }

            /// <summary>
            /// Data type names as plain lower-case strings, with no module attached.
            /// </summary>
            internal static string StationSignal = "stationsignal";
            internal static string MenuData = "menudata";
            internal static string PartData = "partdata";
            internal static string StationData = "stationdata";
            internal static string StationApp = "stationapp";
            internal static string StationVariable = "stationvariable";
            internal static string SignalPage = "signalpage";
            internal static string Gripdata = "grpdata";
            internal static string GripPart = "grppart";
            internal static string GripSequence = "grpseq";
            internal static string HotEditData = "hoteditdata";
            internal static string ProjectInfo = "projectinfo";
        }

        

        internal class Signals
        {
            private Signals() { }
            /// Digital Output for MT_Motors_On                   
            public static string DoMotorsOn = "doMT_MotorsOn";
            public static string DoResetEStop = "doMT_ResetEStop";
            /// <summary>
            /// Holds only a name fragment starting with an underscore, not a full signal name like
            /// the two above.
            /// </summary>
            public static string DoGoHomeSuffix = "_GoHome";
        }
    }
}
