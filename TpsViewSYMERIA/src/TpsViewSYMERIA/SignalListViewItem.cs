/*
 * Shows one controller I/O signal as a list row, with its value in subitem 1 and a label taken
 * from the caller or the signal configuration. The constructor looks the signal up through the
 * shared DravevioController and, for output types only, reads the EIO access configuration to set the
 * auto-mode and manual-mode write flags. Activate subscribes to the signal's Changed event and
 * Deactivate or Dispose removes that handler, so the row follows the controller only while the
 * view is active. Change events from other threads are passed to the UI thread with
 * ListView.Invoke before UpDateValue touches the subitems.
 */
using System;
using System.Text;
using System.Globalization;

using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Helper;

namespace TpsViewSYMERIA
{
	/// <summary>
	/// Class:	SignalListViewItem
	/// <para>Description:	Represents an item in SignalViewList</para>
	/// </summary>
	internal sealed class SignalListViewItem: ListViewItem, ITpsViewActivation
	{
		#region Private Variables
		private Signal _signal = null;
		private DravevioController _dravevioCtrl = null;
		/// <summary>
		/// Set only in the constructor, for output signals; it stays false for inputs and unknown
		/// signals, so SignalAccessAllowed is false for them in auto mode.
		/// </summary>
		private readonly bool _bAccessInAuto = false;
		private readonly bool _bAccessInManual = false;
		/// <summary>
		/// Stays null when the signal is unknown, because neither assignment below runs in that
		/// branch.
		/// </summary>
		private readonly string _strSignalLabel;
		#endregion

		#region Public Command
		/// <summary>
		/// Method:		SignalListViewItem
		/// <para>Description:	</para>
		/// </summary>
		public SignalListViewItem(string signalName, string text, string description)
		{
			try
			{
				_dravevioCtrl = DravevioController.GetInstance();
				_signal = _dravevioCtrl.GetSignal(signalName); 
				// An empty or null display text falls back to the controller signal name.
				Text = string.IsNullOrEmpty(text) ? signalName : text;

				// An unknown signal gets image index 2 and a placeholder value, and no label or
				// access flags; Activate later skips it because _signal is null.
				if (_signal == null)
				{
					ImageIndex = 2;
					SubItems.Add(GRM.GetString("TXT_SIGNAL_UNKNOWN"));
				}
				else
				{
					// This Add creates SubItems[1], which UpDateValue overwrites, so it has to run
					// before UpDateValue.
					SubItems.Add(_signal.Value.ToString(CultureInfo.InvariantCulture));
					switch (_signal.Type)
					{
						case SignalType.AnalogOutput:
						case SignalType.DigitalOutput:
						case SignalType.GroupOutput:
							// Two-step lookup: the signal's Access field names an EIO_ACCESS
							// instance, whose LocalManual and LocalAuto fields are read as text
							// and parsed by Convert.ToBoolean; text other than True or False
							// throws and reaches the catch below.
							string strAccess = _dravevioCtrl.ReadParameter(new ConfigDataPath("EIO", "EIO_SIGNAL", signalName, "Access"));
							string strManualAccess = _dravevioCtrl.ReadParameter(new ConfigDataPath("EIO", "EIO_ACCESS", strAccess, "LocalManual"));
							string strAutoAccess = _dravevioCtrl.ReadParameter(new ConfigDataPath("EIO", "EIO_ACCESS", strAccess, "LocalAuto"));
							_bAccessInAuto = Convert.ToBoolean(strAutoAccess, CultureInfo.InvariantCulture);
							_bAccessInManual = Convert.ToBoolean(strManualAccess, CultureInfo.InvariantCulture);
							break;
						default:
							break;
					}
					// A caller-supplied description takes precedence over the configured
					// SignalLabel.
					if (string.IsNullOrEmpty(description))
					{
						_strSignalLabel = _dravevioCtrl.ReadParameter(new ConfigDataPath("EIO", "EIO_SIGNAL", signalName, "SignalLabel"));
					}
					else
					{
						_strSignalLabel = description;
					}

					// Reformats the raw value just added according to the signal type.
					UpDateValue();
				}
			}
			catch(Exception ex)
			{
				// Logs the error and then rethrows the original exception, so the caller gets no
				// item.
				ExceptionHandler.ReThrowException(this, "SignalListViewItem", ex);
				throw;
			}
		}

		/// <summary>SetSignalValue
		/// Method:		SetSignalValue
		/// <para>Description:	Sets value for a signal</para>
		/// </summary>
		public void SetSignalValue(float value)
		{
			try
			{
				// Writes are ignored without error when the signal is unknown or when access is
				// not allowed in the current operating mode.
				if ((_signal != null) && SignalAccessAllowed)
				{
					switch (_signal.Type)
					{
						case SignalType.DigitalOutput:
							(_signal as DigitalSignal).Value = value;
							break;
						case SignalType.AnalogOutput:
							(_signal as AnalogSignal).Value = value;
							break;
						case SignalType.GroupOutput:
							(_signal as GroupSignal).GroupValue = (uint)value;
							break;
						default:
							break;
					}
				}
			}
			catch(Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "SetSignalValue", ex);
				throw;
			}
		}

		/// <summary>UpDateValue
		/// Method:     UpDateValue
		/// <para>Description: Update value and icon according to signal type. Generic signals use
		///         no icons</para>
		/// </summary>
		/// 
		private void UpDateValue()
		{
			try
			{
				// Digital values of 0 or 1 are used directly as the image index, while index 2 is
				// set only for unknown signals in the constructor.
				switch (_signal.Type)
				{
					case SignalType.DigitalInput: // digital
					case SignalType.DigitalOutput:
						ImageIndex = (int)_signal.Value;
						// F00 gives no decimals, so 1 shows as "1"; analog signals use F02 below,
						// so 3.14159 shows as "3.14".
						SubItems[1].Text = _signal.Value.ToString("F00",
							CultureInfo.InvariantCulture);
						break;
					case SignalType.GroupInput: // group
					case SignalType.GroupOutput:
						SubItems[1].Text = _signal.Value.ToString("F00",
							CultureInfo.InvariantCulture);
						break;
					default: // analog
						SubItems[1].Text = _signal.Value.ToString("F02",
							CultureInfo.InvariantCulture);
						break;
				}
				// ListView is null until the item is added to a list, and the redraw is skipped in
				// that case.
				if (ListView != null)
				{
					this.ListView.Invalidate();
				}
			}
			catch (NullReferenceException ex)
			{
				// May be called during shut down 
				ExceptionHandler.HandleException(this, "UpDateValue", ex);
			}
			catch (ObjectDisposedException ex)
			{
				// May be called during shut down 
				ExceptionHandler.HandleException(this, "UpDateValue", ex);
			}
			catch (Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "UpDateValue", ex);
				throw ;
			}
		}

		/// <summary>
		/// Method:     Dispose
		/// <para>Description:	Clean up any resources being used.</para>
		/// </summary>
		/// 
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					// The handler is removed before the signal is disposed, so no change callback
					// reaches this item afterwards.
					if (_signal != null)
					{
						_signal.Changed -= new SignalChangedEventHandler(_signal_Changed);
						_signal.Dispose();
						_signal = null;
					}
					_dravevioCtrl = null;
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException(this, "Dispose", ex);
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Private Methods
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void _signal_Changed(object sender, SignalChangedEventArgs e)
		{
			try
			{
				if (ListView != null)
				{
					// Invoke is synchronous, so the event thread waits until GUI_Signal_Changed
					// has run on the UI thread.
					if (ListView.InvokeRequired)
					{
						ListView.Invoke(new SignalChangedEventHandler(GUI_Signal_Changed), new object[] { sender, e });
					}
					else
					{
						UpDateValue();
					}
				}
			}
			catch (Exception ex)
			{
				// May occur during shutdown
				ExceptionHandler.HandleException(this, "_signal_Changed", ex);
			}
		}

		/// <summary>
		/// Callback function to update GUI depending at signal changes.
		/// The Callback function is called in a separate thread.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void GUI_Signal_Changed(object sender, SignalChangedEventArgs e)
		{
			try
			{
				// Runs on the UI thread through Invoke; the catch swallows what UpDateValue
				// rethrows, so nothing goes back through Invoke to the event thread.
				UpDateValue();
			}
			catch (Exception ex)
			{
				// May occur during shutdown 
				ExceptionHandler.HandleException(this, "GUI_Signal_Changed", ex);
			}
		}

		/// <summary>
		/// Method:		SignalEditorRequired
		/// <para>Description:	</para>
		/// </summary>
		public bool SignalEditorRequired
		{
			get
			{
				if (_signal == null)
				{
					return false;
				}
				else if ((_signal.Type == SignalType.AnalogOutput) || (_signal.Type == SignalType.GroupOutput))
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}
		/// <summary>
		/// Method:		SignalIsOutput
		/// <para>Description:	</para>
		/// </summary>
		public bool SignalIsOutput
		{
			get
			{
				if (_signal == null)
				{
					return false;
				}
				else if ((_signal.Type == SignalType.AnalogOutput) || (_signal.Type == SignalType.DigitalOutput)
					|| (_signal.Type == SignalType.GroupOutput))
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}
		/// <summary>
		/// Method:		SignalAccessAllowed
		/// <para>Description:	</para>
		/// </summary>
		public bool SignalAccessAllowed
		{
			get
			{
				// Every mode other than Auto uses the manual flag.
				if (_dravevioCtrl.CtrlOpMode == ControllerOperatingMode.Auto)
				{
					return _bAccessInAuto;
				}
				else
				{
					return _bAccessInManual;
				}
			}
		}
		/// <summary>
		/// Method:		SignalMaxValue
		/// <para>Description:	</para>
		/// </summary>
		public float SignalMaxValue
		{
			get
			{
				if (_signal == null)
				{
					return 0;
				}

				// Digital signals report a range of 0 to 1, and group signals always have a
				// minimum of 0.
				switch (_signal.Type)
				{
					case SignalType.AnalogOutput:
						return (_signal as AnalogSignal).MaxValue;
					case SignalType.GroupOutput:
						return (_signal as GroupSignal).GroupMaxValue;
					default:
						return 1;
				}
			}
		}

		/// <summary>
		/// Method:		SignalMinValue
		/// <para>Description:	</para>
		/// </summary>
		public float SignalMinValue
		{
			get
			{
				if (_signal == null)
				{
					return 0;
				}

				switch (_signal.Type)
				{
					case SignalType.AnalogOutput:
						return (_signal as AnalogSignal).MinValue;
					default:
						return 0;
				}
			}
		}

		/// <summary>
		/// Method:		SignalValue
		/// <para>Description:	</para>
		/// </summary>
		public float SignalValue
		{
			get
			{
				if (_signal == null)
				{
					return 0;
				}

				return _signal.Value;
			}
		}
		/// <summary>
		/// Method:		SignalLabel
		/// <para>Description:	</para>
		/// </summary>
		public string SignalLabel
		{
			get
			{
				return _strSignalLabel;
			}
		}
		#endregion

		#region ITpsViewActivation Members

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public void Activate()
		{
			try
			{
				if (_signal != null)
                {
					// Each call adds one handler, so Activate must be paired with Deactivate; the
					// refresh shows any change that happened while the item was inactive.
					_signal.Changed += new SignalChangedEventHandler(_signal_Changed);
					UpDateValue();
				}
			}
			catch (Exception ex)
			{
				// May occur during shut down
				ExceptionHandler.HandleException(this, "Activate", ex);
			}

		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public void Deactivate()
		{
			try
			{
				if (_signal != null)
				{
					_signal.Changed -= new SignalChangedEventHandler(_signal_Changed);
				}
			}
			catch (Exception ex)
			{
				// May occur during shut down
				ExceptionHandler.HandleException(this, "Deactivate", ex);
			}
		}

		#endregion
	}
}
