/*
 * Enumerations shared across the view: cell modes, robot cycle states, cycle types, menu data
 * pages, message buttons, message severities, and station and task states. MsgType sets the order
 * in MessageHandling.ShowNextMessage, where Error outranks Warning, which outranks Info and None;
 * Gui marks messages raised by the pendant. MsgButton.OK is assigned to system failure messages.
 */
namespace TpsViewSYMERIA
{
    internal enum CellModeType
    {
        Undefined = -1,
        NoRobot = 0,
        Service = 1,
        Production = 2,
        /// <summary>
        /// The cell has not been given a mode yet; switching from it goes to Service.
        /// </summary>
        Init = 3
    }

    internal enum CycleState
    {
        Undefined = 0,
        BeforeInit = 20,
        AfterInit = 21,
        WaitOrder = 22,
        RunProduction = 23,
        RunMenu = 28,
        Error = 31,
        Homerun = 32,
        ProgEnd = 33,
        MsgBtnPressed = 37,
        Blocked = 100
    }

    internal enum CycleType
    {
        Continuous = 0,
        CycleCountStart = 1,
        CycleCountAction = 2,
        Periodical = 3,
        CycleStoppedIdle = 4
    }

    internal enum MenuDataType
    {
        None = -1,
        Service1 = 1,
        Service2 = 2,
        Setup = 3
    }

    internal enum MsgButton
    {
        None = -1,
        OK = 0,
        AbortRetryIgnore = 1,
        OkCancel = 2,
        RetryCancel = 3,
        YesNo = 4,
        YesNoCancel = 5
    }

    /// <summary>
    /// Numeric order does not set display priority; ShowNextMessage tests each case explicitly and
    /// never picks Gui from the RAPID array.
    /// </summary>
    internal enum MsgType
    {
        None = 0,
        Info = 1,
        Warning = 2,
        Error = 3,
        Gui = 4,
        General = 5
    }

    internal enum StationStatusType
    {
        None = 0,
        Error = 1,
        Busy = 2,
        Ready = 3,
        Enable = 4
    }

    /// <summary>
    /// Column indexes of VariableListView, which creates its columns in the order description,
    /// value, button.
    /// </summary>
    internal enum VariableListViewColumnOrder
    {
        VALUE = 1
    }

    internal enum TaskState
    {
        None = 0,
        Stopped = 1,
        Running = 2,
        Pause = 3,
        Blocked = 4,
        Starting = 5
    }
}
