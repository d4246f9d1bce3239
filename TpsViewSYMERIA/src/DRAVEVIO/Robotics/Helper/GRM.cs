/*
 * Looks up UI texts and images for the plugin and provides two bitmap helpers: gray conversion and
 * resizing. Texts come from a resource manager that CreateTextResourceManager builds once over a
 * separate texts assembly; until then every text lookup returns an empty string. Images are first
 * requested from a lazily created image resource manager. On a miss, the file is searched for on
 * the controller, copied into the local application directory, and the lookup is repeated. The
 * local and controller home directories are resolved once when the class is first used, and
 * ImageLibPath, if set, is searched before the home folders.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Taf.Base;

namespace DRAVEVIO.Robotics.Helper
{
    /// <summary>
    /// Summary description for GRM.
    /// </summary>
    internal static class GRM 
    {
        #region Application Resources

        /// <summary>
        /// Created on first access through ImgResourceManager, under _obLock, with case-insensitive
        /// lookup.
        /// </summary>
        private static TpsResourceManager _rsmImage = null;
        /// <summary>
        /// Stays null until CreateTextResourceManager runs; GetString checks this and returns an
        /// empty string instead.
        /// </summary>
        private static TpsResourceManager _rsmTxt = null; 

        /// <summary>
        /// Guards only the lazy creation of the image resource manager; the text manager is created
        /// without it.
        /// </summary>
        private static readonly object _obLock = new object();

        /// <summary>
        /// Empty means no custom library, so FetchImageFileFromRemoteToLocal goes straight to the
        /// home-directory folders.
        /// </summary>
        private static string _strImageLibPath = string.Empty;
        /// <summary>
        /// Static readonly fields initialize in textual order when the class is first touched, so
        /// both directory lookups reach the controller at that moment and never again.
        /// </summary>
        private static readonly string _strApplDir = InitializeApplDir();
        private static readonly string _strHomeDir = InitializeHomeDir();

        /// <summary>
        /// Gets the appl dir.
        /// </summary>
        /// <returns></returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", 
            "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static string InitializeApplDir()
        {
            String strApplDir = "/Windows";

            try
            {
                if (Environment.OSVersion.Platform == PlatformID.WinCE)
                {
                    strApplDir = "/Windows";
                }
                else 
                {
                    // On other platforms, the controller's system path becomes the local target
                    // for images copied from the controller.
                    strApplDir = DravevioController.GetInstance().GetEnvironmentPath(EnvironmentPath.System);
                }
            }
            catch (System.Exception exc)
            {
                ExceptionHandler.HandleException("GRM", "InitializeApplDir", exc);
                // The error is reported and the default kept, so class initialization does not
                // fail here.
                strApplDir = "/Windows";
            }
            
            return strApplDir;

        }

        /// <summary>
        /// Gets the path of Home directory of the controller system the plugged to.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static string InitializeHomeDir()
        {
            try
            {
                return DravevioController.GetInstance().GetEnvironmentPath(EnvironmentPath.Home);
            }
            catch(Exception exc)
            {
                ExceptionHandler.HandleException("GRM", "InitializeHomeDir", exc);
                // An empty home directory makes the fallback image paths start with "/SYMERIA/..." or
                // just "/" plus the file name.
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets / sets the path for ImageLibrary. 
        /// </summary>
        /// <value></value>
        public static string ImageLibPath
        {
            get
            {
                return _strImageLibPath;
            }
            set
            {
                _strImageLibPath = value;
            }
        }
        
        /// <summary>
        /// Gets the assembly version.
        /// </summary>
        /// <value>The assembly version.</value>
        public static string AssemblyVersion
        {
            get 
            {
                Version version = Assembly.GetExecutingAssembly().GetName().Version;
                return version.ToString();
            }
        }

        /// <summary>
        /// Gets the image resource manager. This is an object in the class TpsResourceManager.
        /// </summary>
        /// <value></value>
        private static TpsResourceManager ImgResourceManager
        {
            get
            {
                lock (_obLock)
                {
                    // The null-coalescing assignment creates the manager only once; later callers
                    // get the same instance.
                    return _rsmImage ?? (_rsmImage = new TpsResourceManager {IgnoreCase = true});
                }
            }
        }        

        /// <summary>
        /// Creates the text resource manager.
        /// </summary>
        /// <param name="mainProjectName">The main project name.</param>
        public static void CreateTextResourceManager(String mainProjectName)
        {
            // Only the first call has effect; a later call with a different project name keeps the
            // earlier manager.
            if (_rsmTxt == null)
            {                
                // For a project name "Cell", the base name becomes "Cell.strings" and the loaded
                // assembly "CellTexts.dll".
                _rsmTxt = new TpsResourceManager(string.Format(CultureInfo.InvariantCulture, "{0}.strings", mainProjectName),
                    TafAssembly.Load(string.Format(CultureInfo.InvariantCulture, "{0}Texts.dll", mainProjectName))) { IgnoreCase = true };
            }
        }

        /// <summary>
        /// Retrieves the string.
        /// </summary>
        /// <param name="stringId">The string id.</param>
        /// <returns></returns>
        public static String GetString(String stringId)
        {
            if (_rsmTxt != null)
            {
                return _rsmTxt.GetString(stringId);
            }
            return string.Empty;
        }

        /// <summary>
        /// Retrieves the image.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", 
            "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static Image GetRSMImage(string fileName)
        {
            try
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    return null;
                }
                //Try getting picture from assembly resource
                return ImgResourceManager.GetImage(fileName);
            }
            catch (System.Exception exc)
            {
                // Any failure in the lookup is reported and turned into null, so callers only ever
                // see a missing image.
                ExceptionHandler.HandleException("GRM", "GetImage", exc);
                return null;
            }
        }

        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", 
            "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static Image GetImage(string fileName)
        {
            try
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    return null;
                }

                //Try getting picture from assembly resource
                Image picture = GetRSMImage(fileName);
                // A non-null result from the assembly resources ends the search without contacting
                // the controller.
                if (picture != null)
                {
                    return picture;
                }
                else
                {
                    //Try getting picture resource file from Controller  library. 
                    if(FetchImageFileFromRemoteToLocal(fileName))
                    {
                        // After a successful copy, the same resource lookup is repeated; it may
                        // still return null, which is then passed on.
                        return GetRSMImage(fileName);
                    }
                }                 
            }
            catch (System.Exception exc)
            {
                // FetchImageFileFromRemoteToLocal rethrows its errors; they are traced here, and
                // the method falls through to return null.
                ExceptionHandler.TraceHandledSystemExceptions("GRM", "GetImage", exc);
            }

            //Neither assembly resource nor remote library has the resource file. 
            return null;
        }

        /// <summary>
        /// Fetches the image file from remote to local.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <exception cref="System.Exception"/>
        /// <returns>true if resource copied to target local folder correctly. </returns>
        private static bool FetchImageFileFromRemoteToLocal(string fileName)
        {
            try
            {
                // The local target is the application directory plus the file name, e.g.
                // "/Windows/logo.png" on Windows CE.
                string pathTargetInLocal = string.Format(CultureInfo.InvariantCulture, 
                                                 "{0}/{1}", _strApplDir, fileName);

                // A file copied earlier counts as success, so the controller is only queried while
                // the local copy is missing.
                if (File.Exists(pathTargetInLocal))
                {
                    return true;
                }

                DravevioController ctrl = DravevioController.GetInstance();
                String pathSourceInRemote = string.Format(CultureInfo.InvariantCulture,
                                                 "{0}/{1}", ImageLibPath, fileName);
                
                // Search order on the controller is ImageLibPath when set, then home/SYMERIA/Images,
                // home/SYMERIA and home itself; the first existing path wins. For "logo.png" with no
                // ImageLibPath, "<home>/SYMERIA/Images/logo.png" is tried first.
                if (string.IsNullOrEmpty(ImageLibPath) || !ctrl.RemoteFileExists(pathSourceInRemote))
                { 
                    pathSourceInRemote = string.Format(CultureInfo.InvariantCulture,
                                                     "{0}/SYMERIA/Images/{1}", _strHomeDir, fileName);
                
                    if (!ctrl.RemoteFileExists(pathSourceInRemote))
                    {
                        pathSourceInRemote = string.Format(CultureInfo.InvariantCulture,
                                                         "{0}/SYMERIA/{1}", _strHomeDir, fileName);

                        if (!ctrl.RemoteFileExists(pathSourceInRemote))
                        {
                            pathSourceInRemote = string.Format(CultureInfo.InvariantCulture,
                                                             "{0}/{1}", _strHomeDir, fileName);
                            // When none of the candidates exists, the method returns false without
                            // copying anything.
                            if (!ctrl.RemoteFileExists(pathSourceInRemote))
                            {
                                return false;
                            }
                        }
                    }
                }
                
                // Copies whichever candidate path was last found to exist.
                ctrl.CopyFileFromController(pathSourceInRemote, pathTargetInLocal);
                
                // Success is judged by the local file existing after the copy, not by the copy
                // call itself.
                return File.Exists(pathTargetInLocal);
            }catch(Exception e)
            {                
                // The failure is logged at Info level and reported before being rethrown to
                // GetImage.
                ErrLog.WriteToLog(ErrorCategory.Info, "GRM.FetchImageFileFromRemoteToLocal", e);
                ExceptionHandler.ReThrowException("GRM", "FetchImageFileFromRemoteToLocal",e);
                // Ensures the original exception propagates even if the handler call returns
                // normally.
                throw;
            }

        }
        #endregion

        #region Bitmap Manipulation

        /// <summary>
        /// Bitmaps the gray scaling.
        /// </summary>
        /// <param name="bitmap">The bitmap.</param>
        public static Image BitMapGrayScaling(Image bitmap)
        {
            Bitmap bm = null;
            // Works on a copy, so the caller's image is left unchanged; the result is a new
            // Bitmap.
            bm = new Bitmap(bitmap);
            Rectangle ret = new Rectangle(0, 0, bm.Width, bm.Height);
            // Locking as 32 bits per pixel gives exactly four bytes per pixel, which the loop step
            // of 4 relies on.
            System.Drawing.Imaging.BitmapData bitmapData =
                bm.LockBits(ret, System.Drawing.Imaging.ImageLockMode.ReadWrite, 
                System.Drawing.Imaging.PixelFormat.Format32bppRgb);

            IntPtr scan0 = bitmapData.Scan0;
            // Stride is the byte length of one row, so this covers the whole locked image
            // including any row padding.
            int bufflength = bitmapData.Stride * bm.Height;
            byte[] buffers = new byte[bufflength];
            System.Runtime.InteropServices.Marshal.Copy(scan0, buffers, 0, bufflength);
            for (int i = 0; i < bufflength; i += 4)
            {
                byte blue = buffers[i], green = buffers[i + 1], red = buffers[i + 2];
                // The weights sum to 256, so the result never exceeds 255. Example: bytes 100,
                // 200, 50 (blue, green, red) give (3850 + 30200 + 2800) / 256 = 143 after integer division.
                byte gray = (byte)((77 * red + 151 * green + 28 * blue) / 256);
                // The first three bytes of each pixel get the same value; the fourth byte is left
                // as it was.
                buffers[i] = buffers[i + 1] = buffers[i + 2] = gray;
            }
            // The changed bytes must be copied back before UnlockBits, otherwise the bitmap keeps
            // its original colors.
            System.Runtime.InteropServices.Marshal.Copy(buffers, 0, scan0, bufflength);
            bm.UnlockBits(bitmapData);

            return bm;

        }

        /// <summary>
        /// Resizes the bitmap.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="bitMap">The bit map.</param>
        /// <returns></returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", 
            "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static Image ResizeBitMap(int width, int height, Image bitMap)
        {
            // The target has exactly the requested size; the source is stretched or shrunk to fill
            // it, not kept in proportion.
            Bitmap returnBitmap = new Bitmap(width, height);
            System.Drawing.Imaging.ImageAttributes attribute = 
                new System.Drawing.Imaging.ImageAttributes();
            try
            {
                Rectangle destRect = new Rectangle(0, 0, width, height);
                using (Graphics graphics = Graphics.FromImage(returnBitmap))
                {
                    graphics.DrawImage(bitMap, destRect, 0, 0, 
                                       bitMap.Width, bitMap.Height,
                        GraphicsUnit.Pixel, attribute);

                    // The Graphics object is disposed on leaving the using block, while the
                    // returned bitmap stays valid.
                    return returnBitmap;                 
                }
            }
            catch(Exception exc)
            {
                ExceptionHandler.HandleException("GRM", "ResizeBitMap", exc);
                // On failure, the unresized input image is returned, so callers always get an
                // image back.
                return bitMap;
            }
            finally
            {
                attribute.Dispose();
                attribute = null;
            }
        }
        #endregion
    }
}
