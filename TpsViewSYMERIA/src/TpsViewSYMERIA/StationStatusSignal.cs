/*
 * Combines several I/O signals or RAPID bool variables into one station status. The constructor
 * parses an expression such as "iDO1 !iDO2 &*iDO3" through SplitSignals and CreateCrossConnection
 * into CrossConnSignal entries, each carrying its operand and inversion. Any failure leaves the
 * object invalid with an empty list. Value folds the entries together on demand. Activate hooks
 * each entry's ValueChanged to Signal_ValueChanged, which raises StatusValueChanged only when the
 * combined value differs from the last one reported. Deactivate unhooks the entries, and Dispose
 * unhooks and disposes them.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.ObjectModel;
using System.Text;
using System.Globalization;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Taf;

namespace TpsViewSYMERIA
{
	/// <summary>
	/// Checks the value of signals that specifies status.
	/// </summary>
	internal class StationStatusSignal : IDisposable, DRAVEVIO.Robotics.Tps.Taf.ITpsViewActivation
	{
		// Variables

        DravevioController _dravevioCtrl;
        /// <summary>
        /// Decides whether an empty list is valid and what it reads as in Value.
        /// </summary>
        readonly StationStatusType _statusType;
        Collection<CrossConnSignal> _liSignals;
        /// <summary>
        /// Set only by the constructor: false after any parse failure and for Enable with no
        /// signal; Value then always returns false.
        /// </summary>
        readonly bool _bValid;
		/// <summary>
		/// Last value reported through StatusValueChanged; Activate seeds it with the current value.
		/// </summary>
		bool _bOldValue;
        Station _theStation = null; 

        // Delegates

        /// <summary>
        /// Indicates that the status in the station has been changed
        /// </summary>
        public delegate void ValueChanged(object sender, EventArgs e);

        // Events
        public event ValueChanged StatusValueChanged; 

        /* constructor */
        /// <summary>
        /// Class constructor for the StationStatusSignal class
        /// </summary>
		/// <param name="station">The station where this status signal is present</param>
		/// <param name="type">The type of this object (Ready, Error or Enable)</param>
		/// <param name="signals">The signals, char '!' gives OR, '&' gives AND and '*' inverts</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public StationStatusSignal(Station station, StationStatusType type, string signals)
		{
            // The controller, station and list must be set before SplitSignals, because
            // CreateCrossConnection looks names up through them and adds to the list.
            try					
			{
                // Set to coupled ctrl
                _dravevioCtrl = DravevioController.GetInstance();

	            _statusType = type;
				_theStation = station;

				_liSignals = new Collection<CrossConnSignal>();

                // Create signals
                SplitSignals(signals);
            
                // An Enable status needs at least one signal; Ready and Error are valid with none
                // and then take the empty-list result in Value.
                if (type == StationStatusType.Enable)
                {
                    if (_liSignals.Count >= 1)
                    {
                        _bValid = true;
                    }
                }
                else
                {
                    _bValid = true;
                }
            }
            catch (Exception ex)
            {
                // Releases any entries created before the failure, so an invalid object holds no
                // subscriptions or controller objects.
                _bValid = false;
                ClearSignalList();
                ErrLog.WriteToLog(ErrorCategory.Warning, "StationStatusSignal.ctor", 
                    string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ERR_STATION_STATUS")/*Can not read the status signals {0} in the station {1}.*/, _statusType, _theStation.StationVariablePath), ex);
                ExceptionHandler.HandleException(this, "StationStatusSignal", ex); 
            }
        }

        /// <summary>
        /// Splits string from view file to separeted DravevioController.Signals and sets signal operand
        /// </summary>
        /// <param name="value">Signals string from view file, used format, ex. iDO1 !iDO2 &*iDO3</param>
        /// <exception cref="global::System.Exception"></exception>
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        private void SplitSignals(string value)
        {
            // Scans one character at a time, collecting letters, digits and '_' into a name. A
            // separator, or a '!' or '&' right after a name, ends the name and creates its entry
            // with the pending operand and inversion. The operand starts as OR so the first name
            // needs none; after each name it resets to None, so every later name needs '!' or '&'
            // before it or CreateCrossConnection throws. '*' inverts only at the start or right
            // after an operand. Trace: "iDO1 !iDO2 &*iDO3" gives iDO1 OR, iDO2 OR and iDO3 AND
            // inverted.
            StringBuilder sb = new StringBuilder();
            bool bInvert = false;
            CrossSignalOperand op = CrossSignalOperand.OR;
            try
            {
                foreach (char c in value)
                {
                    if (Char.IsLetterOrDigit(c) || c == '_')
                    {
                        sb.Append(c);
                    }
                    else if (Char.IsWhiteSpace(c)			// space, tab, line separator etc.
                              || (sb.Length > 0 && (c == '!' || c == '&'))   // current Name is ready to be able to read ! and & as start of new name                             
                            )
                    {
                        // Skip
                        if (sb.Length > 0)
                        {
                            CreateCrossConnection(sb.ToString(), bInvert, op);
                            // Reset operand and invert
                            bInvert = false;
                            op = CrossSignalOperand.None;
                            //Reset buffer
                            sb.Length = 0;
                            // Past character ! or &?
                            if (c == '!')
                            {
                                op = CrossSignalOperand.OR;
                            }
                            else if (c == '&')
                            {
                                op = CrossSignalOperand.AND;

                            }
                        }
                    }
                    else if (c == '!')
                    {
                        // Operand written after a separator, as in "a !b"; a later '!' or '&'
                        // replaces an earlier one.
                        op = CrossSignalOperand.OR;
                    }
                    else if (c == '&')
                    {
                        op = CrossSignalOperand.AND;

                    }
                    else if (c == '*' && sb.Length == 0 && op != CrossSignalOperand.None)
                    {
                        // Invert first signal
                        bInvert = true;
                    }
                    else
                    {
                        // Any other character stops parsing, including '*' after a name with no
                        // operand before it; entries already made are cleared by the constructor.
                        ErrLog.WriteToLog(ErrorCategory.Error, "StationStatusSignal.SplitSignals",
                           string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ERR_STATION_SIGNAL_PARSING")/*Status parsing error: all signals are not created. Character '{0}' not expected.*/, c));

                        throw new Exception(string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ERR_STATION_SIGNAL_PARSING")/*Status parsing error: all signals are not created. Character '{0}' not expected.*/, c));
                    }

                } // foreach
                // The last name has no separator after it, so it is created here.
                if (sb.Length > 0)
                {
                    CreateCrossConnection(sb.ToString(), bInvert, op);
                }
            }
            catch (Exception e)
            {
                // Passed to ExceptionHandler.ReThrowException and then rethrown to the
                // constructor, which marks the status invalid.
                ExceptionHandler.ReThrowException(this, "SplitSignals", e);
                throw;
            }
            finally
            {
                sb.Length = 0;
            }
        }


        /// <summary>
        /// Resolves a name as an I/O signal (after the station's ValidateSignalName), otherwise as
        /// a bool variable in the station's task, and adds it with its inversion and operand. Every
        /// failure clears the whole list before throwing, unhooking and disposing entries already
        /// made.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void CreateCrossConnection(string signalName, bool invert, CrossSignalOperand op)
        {
            // First signal sould not have any operand
            if (op == CrossSignalOperand.None && _liSignals.Count > 0)
            {
                ClearSignalList();
                throw new Exception(string.Format(CultureInfo.InvariantCulture,GRM.GetString("TXT_ERR_STATION_SIGNAL_OPERAND")/*Operand is missing. Signal:{0}*/, signalName)); 
            }

            // Check for I/O signal
            Signal signal = _dravevioCtrl.GetSignal(_theStation.ValidateSignalName(signalName));
            
            if (signal != null)
            {
                CrossConnSignal cs = new CrossConnSignal(signal, invert, op);
                _liSignals.Add(cs);
            }
            else
            {
                // I/O Signal not found. Check for Rapid variable...
                RapidVariablePath p;
                // Only reached when no I/O signal has the name, so an I/O signal takes precedence
                // over a variable of the same name.
                p = _dravevioCtrl.GetRapidVariablePath(_theStation.Task.TaskName, "bool", signalName);

                if (!p.Equals(RapidVariablePath.Empty))
                {
                    // Local controller
                    RapidData rd = _dravevioCtrl.GetRapidData(p);
                    try
                    {
                        // Only a RAPID bool is kept; the new entry then holds rd, so it is not
                        // disposed here.
                        if (rd != null && rd.Type == SymbolTypes.RAPIDBool)
                        {
                            CrossConnSignal cs = new CrossConnSignal(rd, invert, op);
                            _liSignals.Add(cs);
                            return;
                        }

                        // A variable of another type is released before the error below.
                        if (rd != null) { rd.Dispose(); }
                    }
                    catch
                    {
                        if (rd != null) { rd.Dispose(); }
                    }

                    ClearSignalList();
                    throw new Exception(string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ERR_STATION_STATUS_BOOL")/*Variable '{0}' is not a bool.*/, p));
                }
                else
                {
                    // Neither rapid variable or I/O signal was found
                    ClearSignalList();
                    throw new Exception(string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ERR_STATION_STATUS_VAR_UNKNOWN")/*Unkown signal '{0}'*/, signalName));
                }
            }
        }

        /// <summary>
        /// Unhooks each entry before disposing it and handles each failure on its own, so one
        /// failing entry does not stop the rest from being released.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void ClearSignalList()
        {
            if (_liSignals != null)
            {
                // Remove signal events and clear
                foreach (CrossConnSignal cs in _liSignals)
                {
                    try
                    {
                        if (cs != null)
                        {
                            cs.ValueChanged -= Signal_ValueChanged;
                            cs.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.HandleException(this, "ClearSignalList", ex);  
                    }
                    
                }
                _liSignals.Clear();
            }
        }

        /// <summary>
        /// Disposes this object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes this object
        /// </summary>
        /// <param name="disposing">
        /// <b>True</b> if managed objects should be disposed, otherwise <b>false</b>.
        /// </param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected virtual void Dispose(bool disposing)
        {
            try
            {
                // The list is nulled after clearing, so Activate, Deactivate and a second Dispose
                // find nothing to do.
                if (_liSignals != null)
                {
                    ClearSignalList();

                    _liSignals = null;
                }

                _dravevioCtrl = null;
                _theStation = null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "Dispose", ex);
            }
        }

        /// <summary>
        /// Recomputes the combined value on any entry change. _bOldValue is compared and updated
        /// only while StatusValueChanged has a subscriber, so changes with no listener are not
        /// recorded, and the next notification compares against the last value actually reported.
        /// Repeated calls for one change raise the event at most once.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        void Signal_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                bool newValue = Value;
                if (StatusValueChanged != null)
                {
                    // Check if value has been changed
                    if (_bOldValue != newValue)
                    {
                        _bOldValue = newValue;
                        StatusValueChanged(this, EventArgs.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "Signal_ValueChanged", ex); 
            }
		}

		// Properties

        /// <summary>
        /// Value of the signal
        /// </summary>
        /// <property><get>Returns the value of the signal</get></property>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
	    public bool Value
		{
			get
            {
                try
                {
                    // Invalid objects and any exception below read as false.
                    if (!_bValid)
                    {
                        return false;
                    }

                    // An empty list has nothing to check: Ready reads true and Error false.
                    if (_liSignals.Count == 0)
                    {
                        // Nothing to check always ok
                        if (_statusType == StationStatusType.Ready ||
                            _statusType == StationStatusType.Enable)
                        {
                            return true;
                        }
                        return false;

                    }
                    else
                    {
                        // Combine each value with its operand and invert
                        bool retVal = false;

                        // Entries update retVal one after another in list order, starting from
                        // false. Each carries its own operand and inversion from parsing, so "a !b
                        // &*c" is applied as a, then b with OR, then c inverted with AND.
                        foreach (CrossConnSignal signal in _liSignals)
                        {
                            signal.GetValue(ref retVal);
                        } // End foreach

                        return retVal;
                    }
                }
                catch (Exception ex)
	            {
                    ExceptionHandler.HandleException(this, "Value.get", ex);    					
            	}

                return false;
            }
		}


		/// <summary>
		/// Returns a value that indicates whether this signal is valid.
		/// This value is valid only after the signal has been created.
		/// </summary>
        public bool Valid
        {
            get { return _bValid; }
        }

        #region ITpsViewActivation Members

        /// <summary>
        /// Each call adds one more handler per entry, so it should be paired with Deactivate; extra
        /// handlers only repeat Signal_ValueChanged, which the _bOldValue check keeps from raising
        /// duplicates.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Activate()
        {
            try
            {
                _bOldValue = Value;
                if (_liSignals != null)
                {
                    foreach (CrossConnSignal signal in _liSignals)
                    {
                        if (signal != null)
                        {
                            signal.ValueChanged += new EventHandler(Signal_ValueChanged);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "Activate", ex); 
            }

          
        }

        /// <summary>
        /// Removes one handler per entry; a new delegate for the same method and instance compares
        /// equal to the one added, so the removal matches it.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Deactivate()
        {
            try
            {
                if (_liSignals != null)
                {
                    foreach (CrossConnSignal signal in _liSignals)
                    {
                        if (signal != null)
                        {
                            signal.ValueChanged -= new EventHandler(Signal_ValueChanged);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "Deactivate", ex); 
            }
          
        }

        #endregion
    }
}
