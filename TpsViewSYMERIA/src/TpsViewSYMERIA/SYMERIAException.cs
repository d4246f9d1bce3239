/*
 * Defines the view's own exception type, whose three constructors pass any message and inner
 * exception straight to the base Exception.
 */
using System;
using System.Runtime.InteropServices;
namespace TpsViewSYMERIA
{
  /// <summary>
  /// Exception raised by the view.
  /// </summary>
  [ComVisible(false)]
  public class SYMERIAException : Exception
  {
    public SYMERIAException() { }
    public SYMERIAException(String message) : base(message) { }
    public SYMERIAException(String message, Exception innerException) :
      base(message, innerException) { }
  }
}
