/*
 * Defines the operand for combining cross signals and the gripper position, where Reset is -1,
 * Close 0 and Open 1.
 */
using System.Diagnostics.CodeAnalysis;

namespace TpsViewSYMERIA
{
    internal enum CrossSignalOperand
    {
        None = 0,
        OR = 1,
        AND = 2,
        XOR = 3
    }

    // -------------------------------------------------------------------------------------
    internal enum GripPosition
    {
        Reset = -1,
        Close = 0,
        Open = 1
    }
}
