/*
 * Supplies shared drawing objects: two pens and two brushes, each created on the first read of its
 * property and then reused by every caller. Each class's Dispose releases its own objects and
 * clears their fields, so a later read builds a fresh one. Any exception raised while releasing
 * goes to ExceptionHandler.HandleException instead of reaching the caller.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Diagnostics.CodeAnalysis;
using DRAVEVIO.Robotics.Tps.Resources;

namespace DRAVEVIO.Robotics.Helper
{
  internal static class Pens
  {
    private static Pen _penBlack = null;
    private static Pen _penRed = null;

    public static Pen Black
    {
      get
      {
        // The pen is created only when the field is empty, and every caller gets the same
        // instance, so callers must not dispose it themselves.
        return _penBlack ?? (_penBlack = new Pen(Color.Black));
      }
    }

    public static Pen Red
    {
      get
      {
        return _penRed ?? (_penRed = new Pen(Color.Red));
      }
    }

    /// <summary>
    /// Dispose Pens
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    public static void Dispose()
    {
      try
      {
        if (_penBlack != null)
        {
          _penBlack.Dispose();
          // Clearing the field keeps the getter from handing out a disposed pen and lets it build
          // a new one on the next read.
          _penBlack = null;
        }

        if ( _penRed != null )
        {
          _penRed.Dispose();
          _penRed = null;
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException("Brushes","Dispose", ex);
      }
    }
  }
  
  /// <summary>
  /// Helperclass providing some commonly used Brushes
  /// </summary>
  internal static class Brushes
  {
    private static Brush _brushBlack = null;
    private static Brush _brushLime = null;

    /// <summary>
    /// Black brush
    /// </summary>
    internal static Brush Black
    {
      get
      {
        return _brushBlack ?? (_brushBlack = new SolidBrush(Color.Black));
      }
    }
    
    /// <summary>
    /// Lime brush
    /// </summary>
    internal static Brush Lime
    {
      get
      {
        return _brushLime ?? (_brushLime = new SolidBrush(Color.Lime));
      }
    }

    /// <summary>
    /// Dispose Brushes
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    internal static void Dispose()
    {
      // If disposing the black brush throws, control jumps to the handler, and the lime brush
      // stays undisposed and referenced.
      try
      {
        if (_brushBlack != null)
        {
          _brushBlack.Dispose();
          _brushBlack = null;
        }

        if (_brushLime != null)
        {
          _brushLime.Dispose();
          _brushLime = null;
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException("Pens", "Dispose", ex);
      }
    }
  }
}
