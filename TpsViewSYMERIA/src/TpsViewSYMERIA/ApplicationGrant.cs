/*
 * Numbers the operations the view can grant one by one, from cycle settings to project management,
 * with fixed values 0 to 10.
 */
using System.Diagnostics.CodeAnalysis;

namespace TpsViewSYMERIA
{
    internal enum ApplicationGrant
    {
        CycleSetting = 0,
        GhostMode = 1,
        TestMode = 2,
        Gripper = 3,
        MenuUserLevel = 4,
        SelectParts = 5,
        SelectStation = 6,
        WriteSignals = 7,
        WriteVariables = 8,
        ResetVariables = 9,
        ManageProjects = 10
    }
}
