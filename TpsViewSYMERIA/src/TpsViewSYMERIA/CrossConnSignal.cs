/*
 * Wraps one digital I/O signal or one RAPID bool variable as a single boolean operand. It keeps a
 * cached copy of the value, refreshed from the controller's change events. Each change raises
 * ValueChanged with no data, and listeners read the value through GetValue. GetValue applies the
 * optional inversion and then merges the value into a running result held by the caller, using OR,
 * AND or plain assignment. Dispose detaches the event handler and releases the controller object.
 */
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Resources;
using System;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace TpsViewSYMERIA
{
  //
  //	CrossConnSignal:
  //
  class CrossConnSignal : IDisposable
  {
    /// <summary>
    /// Raised after either change handler has refreshed the cached value; it carries no data, so
    /// listeners call GetValue to read the new state.
    /// </summary>
    public event EventHandler      ValueChanged;

    /// <summary>
    /// Applied only at read time in GetValue; the constructors and handlers store the raw state in
    /// _bValue.
    /// </summary>
    private readonly bool          _bInvert;
    /// <summary>
    /// Chooses how GetValue merges this operand into the value passed in by the caller.
    /// </summary>
    private readonly CrossSignalOperand
                                   _opCrossConnect;

    //Digital signal:
    private Signal                 _signal; 

    //RAPID bool variable:
    private RapidData              _rpdVariable;

    //Current value of the signal or variable:
    private bool                   _bValue;
    //
    //	Constructor CrossConnSignal:
    //
    [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
    public CrossConnSignal(Signal signal, bool invert, CrossSignalOperand op)
    {
      try
      {
        // Only digital input or output signals are accepted; any other type ends in an exception
        // whose localized message names the signal.
        if (signal.Type == SignalType.DigitalInput || signal.Type == SignalType.DigitalOutput)
        {
          _bInvert = invert;
          _opCrossConnect = op;

          _signal = signal;
          _rpdVariable = null;

          //Monitor of the digital signal state:
          if (_signal != null)
          {
            // The handler is attached before the first read; a signal value above zero counts as
            // true.
            _signal.Changed += new SignalChangedEventHandler(_Signal_Changed);
            _bValue = _signal.Value>0;
          }
        }
        else
          throw new Exception(string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_CROSS_SIGNAL_WRONG_TYPE"), signal.Name));
      }
      catch (Exception exc)
      {
        ExceptionHandler.ReThrowException(this, "CrossConnSignal", exc);
        throw;
      }
    }

    [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
    public CrossConnSignal(RapidData variable, bool invert, CrossSignalOperand op)
    {
      try
      {
        // Only RAPID variables of type bool are accepted; the error message names the task, module
        // and variable.
        if (variable.RapidType == "bool")
        {
          _bInvert = invert;
          _opCrossConnect = op;

          _signal = null;
          _rpdVariable = variable;

          //Monitor of the digital signal state:
          if (_rpdVariable != null)
          {
            _rpdVariable.ValueChanged += new DataValueChangedEventHandler(_rpdVariable_ValueChanged);
            // Seeds the cache from the current controller value, so GetValue gives a real result
            // before the first change event.
            _bValue = (bool)((Bool)_rpdVariable.Value);
          }
        }
        else
          throw new Exception(string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_CROSS_VARIABLE_WRONG_TYPE"), variable.TaskName, variable.ModuleName, variable.Name));
      }
      catch (Exception exc)
      {
        ExceptionHandler.ReThrowException(this, "CrossConnSignal", exc);
        throw;
      }
    }
    //
    //	Function GetValue:
    //
    public void GetValue(ref bool value)
    {
      try
      {
        bool newValue = _bValue;
        if (_bInvert)
          newValue = !newValue;

        // Example: with a running value of true, operator AND, a cached false and invert set,
        // newValue is true and the result stays true. With OR and a running value of false the
        // result would also be true. Any operator outside these three leaves value untouched.
        // Calling this on several instances in turn merges them into one result, and None
        // overwrites whatever came before.
        switch (_opCrossConnect)
        {
          case CrossSignalOperand.None: value = newValue; break;
          case CrossSignalOperand.OR:   value = value || newValue; break;
          case CrossSignalOperand.AND:  value = value && newValue; break;
        }
      }
      catch (Exception exc)
      {
        ExceptionHandler.ReThrowException(this, "GetValue", exc);
        throw;
      }

      return;
    }
    //
    //	Procedure Dispose:
    //
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    protected virtual void Dispose(bool disposing)
    {
      try
      {
        if (_signal!=null)
        {
          // Removing a newly created delegate works because delegates compare equal by target and
          // method. The fields are set to null so that a second Dispose does nothing.
          _signal.Changed -= new SignalChangedEventHandler(_Signal_Changed);
          _signal.Dispose();
          _signal = null;
        }

        if (_rpdVariable != null)
        {
          _rpdVariable.ValueChanged -= new DataValueChangedEventHandler(_rpdVariable_ValueChanged);
          _rpdVariable.Dispose();
          _rpdVariable = null;
        }
      }
      catch (Exception exc)
      {
        ExceptionHandler.HandleException(this, "Dispose", exc);
      }

      return;
    }
    //
    //	EventHandler for _rpdVariable_ValueChanged
    //
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    void  _rpdVariable_ValueChanged(object sender, DataValueChangedEventArgs e)
    {
      // Re-reads the variable from the controller and caches it before notifying listeners, so
      // GetValue already sees the new state.
      try
      {
        //Retrieve the value from the rapid variable
        _bValue = (bool)((Bool)_rpdVariable.Value);

        //Send out the event!
        if (ValueChanged != null)
          ValueChanged(this, EventArgs.Empty);
      }
      catch (Exception exc)
      {
        ExceptionHandler.HandleException(this, "_rpdVariable_ValueChanged", exc);
      }

      return;
    }
    //
    //	EventHandler for _signal_Changed
    //
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    void  _Signal_Changed(object sender, SignalChangedEventArgs e)
    {
      // Takes the new state from the event arguments, not from the signal object; zero is false
      // and any positive value is true.
      try
      {
        //Retrieve the value from the IO signal
        _bValue = e.NewSignalState.Value > 0;

        //Send out the event!
        if (ValueChanged != null)
          ValueChanged(this, EventArgs.Empty);
      }
      catch (Exception exc)
      {
        ExceptionHandler.HandleException(this, "_Signal_Changed", exc);
      }

      return;
    }
  }
}
