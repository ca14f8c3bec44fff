using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace LANVELIN.Licensing
{
  /// <summary>
  /// Provides methods to query a <see cref="LicenseDLL"/>.
  /// </summary>
  public abstract class License : IDisposable
    {
        #region Declarations

        /// <summary>
        /// The delegate to copy the serial number from an OngoingEdge.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint CopySerialNumber([MarshalAs(UnmanagedType.LPStr)]StringBuilder buffer, uint size);

        #endregion

        #region DLLImports

        /// <summary>
        /// Retrieves the address of an exported function or variable from the specified dynamic-link library (DLL).
        /// </summary>
        /// <param name="hModule">A handle to the DLL module that contains the function or variable. The LoadLibrary, LoadLibraryEx, LoadPackagedLibrary, or GetModuleHandle function returns this handle.</param>
        /// <param name="lpProcName">The function or variable name, or the function's ordinal value.</param>
        /// <returns>If the function succeeds, the return value is the address of the exported function or variable.</returns>
        [DllImport("kernel32.dll")]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

        /// <summary>
        /// Retrieves a module handle for the specified module. The module must have been loaded by the calling process.
        /// </summary>
        /// <param name="lpModuleName">The name of the loaded module (either a .dll or .exe file). </param>
        /// <returns>If the function succeeds, the return value is the module handle.</returns>
        [DllImport("kernel32.dll")]
        private static extern IntPtr GetModuleHandle(string lpModuleName);

        #endregion

    #region Abstract Members

    /// <summary>
    /// Releases the resources in this instance.
    /// </summary>
    public virtual void Dispose()
    {
    }

    /// <summary>
    /// Gets a value indicating whether this license is active.  If this value is not set, all other members of the
    /// class may fail.
    /// </summary>
    /// <value><b>true</b> if active; otherwise, <b>false</b>.</value>
    public abstract bool IsActive { get; }

    /// <summary>
    /// Returns the company information to display.
    /// </summary>
    /// <value>The company information to display.</value>
    public abstract string CompanyInformationDisplay { get; }

    /// <summary>
    /// Returns all the serial numbers.
    /// </summary>
    /// <value>The serial numbers.</value>
    public abstract string[] Serials { get; }

    /// <summary>
    /// Returns the filepath of the where the license was loaded from.
    /// </summary>
    /// <value>The file path.</value>
    public abstract string FilePath { get; }

    /// <summary>
    /// Returns the <see cref="ProductRecord">ProductRecord</see> with the specified id.
    /// </summary>
    /// <param name="productId">The product id to retrieve.</param>
    /// <value>The <see cref="ProductRecord">ProductRecord</see> for the specified id.</value>
    public abstract ProductRecord this[string productId] { get; }

    #endregion

    #region Helper Functions

    /// <summary>
    /// Determines whether the current copy is a valid serial number based on the license and the serial number combination.
    /// </summary>
    /// <returns>
    /// 	 true if the current copy is a valid serial number; otherwise, false.
    /// </returns>
    public bool IsSerialValid()
    {
      // GetModuleHandle only finds a module that is already loaded in this process and never loads
      // one, so if oengine.dll is not loaded yet this method returns false without checking any
      // serial.
      IntPtr library = GetModuleHandle("oengine.dll");
      if (library != IntPtr.Zero)
      {
        // This export is looked up by name, unlike the LicenseDLL queries, which look up exports
        // by ordinal.
        IntPtr function = GetProcAddress(library, "OECopySerialNumber");
        if (function != IntPtr.Zero)
        {
          CopySerialNumber oecopyserialnumber = (CopySerialNumber)Marshal.GetDelegateForFunctionPointer(function, typeof(CopySerialNumber));
          // The capacity and the size passed are both 32 characters, so any longer serial depends
          // on the export honouring the size it is given. The export's return value is not read.
          StringBuilder buffer = new StringBuilder(32);
          oecopyserialnumber.Invoke(buffer, 32);
          string serialNumber = buffer.ToString();
          // Each license serial becomes a regex in which "*" stands for any run of digits. For
          // example, "1234*" gives \w?1234(\d*), which matches "X12345" and also "991234", because
          // the pattern is not anchored to the start or end.
          foreach (string serial in this.Serials)
          {
            try
            {
              // Other regex characters in a serial are not escaped. A serial that forms an invalid
              // pattern throws, and the empty catch below skips it and moves on to the next
              // serial.
              Regex match = new Regex(@"\w?" + serial.Replace("*", @"(\d*)"));
              if (match.IsMatch(serialNumber))
              {
                return true;
              }
            }
            catch { }
          }
        }
      }
      // Reached when the module is not loaded, the export is missing, or no serial matches.
      return false;
    }

    /// <summary>
    /// Gets the currently loaded serial number.
    /// </summary>
    /// <value>The current serial.</value>
    public string CurrentSerial
    {
        get
        {
          // Stays empty when oengine.dll is not loaded or the export is missing.
          string serial = "";
          IntPtr library = GetModuleHandle("oengine.dll");
          if (library != IntPtr.Zero)
          {
            IntPtr function = GetProcAddress(library, "OECopySerialNumber");
            if (function != IntPtr.Zero)
            {
              CopySerialNumber oecopyserialnumber = (CopySerialNumber)Marshal.GetDelegateForFunctionPointer(function, typeof(CopySerialNumber));
              StringBuilder buffer = new StringBuilder(32);
              // As in IsSerialValid, the 32-character limit applies and the export's return value
              // is not read.
              oecopyserialnumber.Invoke(buffer, 32);
              serial = buffer.ToString();
            }
          }
          return serial;
        }
    }

    #endregion

    #region Constructors / Deconstructors

    /// <summary>
    /// Initializes a new instance of the <see cref="License"/> class.
    /// </summary>
    protected License()
    {
    }

    #endregion
  }
}
