/*
 * Checks whether the operator now logged on to the controller may perform an application
 * operation, by opening a short-lived Controller connection on each call and querying its
 * authorization system. In the application check, a user with full access passes at once; any
 * other user must hold the built-in controller grants for the operation and its own named grant,
 * joined by short-circuit AND so that later grants are queried only when earlier ones pass. Two
 * operations also return the named grant's value through the out parameter. The application check
 * reports errors itself and returns false, while the single-grant check passes errors to
 * ReThrowException. Defining CODE_ANALYSIS keeps the SuppressMessage attributes in the build,
 * since that attribute is conditional on this symbol.
 */
#define CODE_ANALYSIS

using System;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Controllers;
using System.Diagnostics.CodeAnalysis;

namespace TpsViewSYMERIA
{
    internal static class UserAuthorization
    {
        /// <summary>
        /// Authorize the application grant permission for menu operation.
        /// </summary>
        /// <returns>
        ///   <c>true</c> If allowed, else <c>false</c>
        /// </returns>
        public static bool CheckApplicationGrant(ApplicationGrant grant)
        {
            // This overload serves callers that need only a yes or no; the grant value is
            // discarded.
            String value;
            return CheckApplicationGrant(grant, out value);
        }

        /// <summary>
        /// Authorize the application grant permission
        /// </summary>
        /// <param name="value">in grants where a value is returned,
        /// this parameter is the grant value</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static bool CheckApplicationGrant(ApplicationGrant grant, out string value)
        {
            // The out parameter has to be assigned before any return, including the exception
            // path, so it starts empty and changes only in the full-access case or in the two
            // value-returning grants.
            value = string.Empty;

            try
            {
                // A new controller connection is opened for every check and disposed by the using
                // block, so no result is cached between calls.
                using (DRAVEVIO.Robotics.Controllers.Controller controller =
                        new DRAVEVIO.Robotics.Controllers.Controller())
                {
                    // Full access always authorizes everything
                    if (controller.AuthorizationSystem.CheckDemandGrant(Grant.FullAccess))
                    {
                        // Callers that read the value get "255" in this case, even for operations
                        // that return no value when full access is absent.
                        value = "255";
                        return true;
                    }

                    switch (grant)
                    {
                        case ApplicationGrant.ManageProjects:
                            {
                                return (controller.AuthorizationSystem.CheckDemandGrant(Grant.ModifyRapidDataValue) &&
                                        controller.AuthorizationSystem.CheckDemandGrant(Grant.LoadRapidProgram) &&
                                        controller.AuthorizationSystem.CheckDemandGrant("SYMERIA_PROJECT_MANAGER"));
                            }
                        case ApplicationGrant.MenuUserLevel:
                            {
                                // The named grant's value is read only if the three built-in
                                // grants pass; if any of them fails, the && stops early and value
                                // stays empty.
                                return (controller.AuthorizationSystem.CheckDemandGrant(Grant.ModifyRapidDataValue) &&
                                        controller.AuthorizationSystem.CheckDemandGrant(Grant.WriteIO) &&
                                        controller.AuthorizationSystem.CheckDemandGrant(Grant.ExecuteRapid) &&

                                        controller.AuthorizationSystem.CheckDemandGrant("SYMERIA_MENU_USERLEV", out value));
                            }
                        case ApplicationGrant.SelectParts:
                            {
                                return (controller.AuthorizationSystem.CheckDemandGrant(Grant.ModifyRapidDataValue) &&
                                        controller.AuthorizationSystem.CheckDemandGrant("SYMERIA_SEL_PARTS"));
                            }
                        case ApplicationGrant.SelectStation:
                            {
                                return (controller.AuthorizationSystem.CheckDemandGrant(Grant.ModifyRapidDataValue) &&
                                        controller.AuthorizationSystem.CheckDemandGrant("SYMERIA_SEL_STATION"));
                            }
                        case ApplicationGrant.GhostMode:
                            {
                                return (controller.AuthorizationSystem.CheckDemandGrant(Grant.ModifyRapidDataValue) &&
                                        controller.AuthorizationSystem.CheckDemandGrant("SYMERIA_GHOSTMODE"));
                            }
                        case ApplicationGrant.TestMode:
                            {
                                return (controller.AuthorizationSystem.CheckDemandGrant(Grant.ModifyRapidDataValue) &&
                                        controller.AuthorizationSystem.CheckDemandGrant("SYMERIA_TESTMODE"));
                            }
                        case ApplicationGrant.Gripper:
                            {
                                return (controller.AuthorizationSystem.CheckDemandGrant(Grant.ModifyRapidDataValue) &&
                                        controller.AuthorizationSystem.CheckDemandGrant(Grant.WriteIO) &&
                                        controller.AuthorizationSystem.CheckDemandGrant(Grant.ExecuteRapid) &&
                                        controller.AuthorizationSystem.CheckDemandGrant("SYMERIA_GRIPPER"));
                            }
                        // This is the only operation that does not require ModifyRapidDataValue;
                        // it checks WriteIO instead.
                        case ApplicationGrant.WriteSignals:
                            {
                                return (controller.AuthorizationSystem.CheckDemandGrant(Grant.WriteIO) &&
                                        controller.AuthorizationSystem.CheckDemandGrant("SYMERIA_WRITE_SIGNALS"));
                            }
                        case ApplicationGrant.WriteVariables:
                            {
                                // As with the user-level menu, value is filled only when
                                // ModifyRapidDataValue is held first; otherwise it stays empty.
                                return (controller.AuthorizationSystem.CheckDemandGrant(Grant.ModifyRapidDataValue) &&
                                        controller.AuthorizationSystem.CheckDemandGrant("SYMERIA_VAR_WRITE", out value));
                            }
                        case ApplicationGrant.ResetVariables:
                            {
                                return (controller.AuthorizationSystem.CheckDemandGrant(Grant.ModifyRapidDataValue) &&
                                        controller.AuthorizationSystem.CheckDemandGrant("SYMERIA_VAR_RESET"));
                            }
                        case ApplicationGrant.CycleSetting:
                            {
                                return (controller.AuthorizationSystem.CheckDemandGrant(Grant.ModifyRapidDataValue) &&
                                        controller.AuthorizationSystem.CheckDemandGrant("SYMERIA_CYCLESETTING"));
                            }
                    }
                    // Any grant not handled by the switch is denied.
                    return false;
                }
            }
            catch (Exception e)
            {
                // The exception is handed to the handler and not rethrown, so callers always
                // receive false when the controller query fails.
                ExceptionHandler.HandleException("UserAuthorization",
                    "CheckApplicationGrant", e);
            }

            return false;
        }

        /// <summary>
        ///  Authorize the controller grant permission for menu operation.
        /// </summary>
        /// <param name="grant">Controller grant permission</param>
        /// <returns>
        ///   <c>true</c> If allowed, else <c>false</c>
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static bool CheckControllerGrant(Grant grant)
        {
            try
            {
                using (DRAVEVIO.Robotics.Controllers.Controller controller =
                        new DRAVEVIO.Robotics.Controllers.Controller())
                {
                    // The requested grant is checked on its own, without the full-access shortcut
                    // that CheckApplicationGrant applies.
                    return controller.AuthorizationSystem.CheckDemandGrant(grant);
                }
            }
            catch (Exception e)
            {
                // Unlike CheckApplicationGrant, errors here go to ReThrowException, so callers
                // must be ready to handle the exception.
                ExceptionHandler.ReThrowException("UserAuthorization",
                    "CheckControllerGrant", e);
            }

            // This line is reached only if the handler returns instead of throwing, in which case
            // the grant is treated as denied.
            return false;
        }
    }
}
