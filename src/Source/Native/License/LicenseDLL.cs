#region Using Directives

using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using LANVELIN.MultiValue;

#endregion

#region Namespace Assembly
namespace LANVELIN.Licensing
{
  /// <summary>
  /// Provides methods to query the license DLL.
  /// </summary>
  public class LicenseDLL : License
  {
    #region Enumerations

    /// <summary>
    /// Control Types
    /// </summary>
    public enum ControlType
    {
      /// <summary>
      /// These values are passed to the license DLL as plain integers (Button is 0), so reordering
      /// or inserting members changes what the DLL receives for every later member.
      /// </summary>
      Button,
      Editor,
      EditTable,
      Hyperlink,
      Picture,
      StatusBar,
      Tab,
      ShortcutBar,
      ReportTable,
      Popup,
      Launcher,
      Subclass,
      Schedule,
      DatePicker,
      Tree,
      PrintEvvonex,
      DirectConnect,
      Splitter,
      TabStrip,
      Host,
      Panel,
      LCD,
      Sketch,
      Signature,
      TCL,
      Calendar,
      Ribbon,
      Preview
    }

    /// <summary>
    /// Utility Types
    /// </summary>
    public enum UtilityType
    {
      /// <summary>
      /// These values are also passed to the DLL as integers, starting from Editor at 0, so member
      /// order must not change.
      /// </summary>
      Editor,
      Launcher,
      Mail,
      Zip,
      EVVONEX,
      Print,
      MobileRepository,
      RecordFinder,
      LANVELINControls,
    }

    /// <summary>
    /// The ordinals of the functions exported by the license DLL.
    /// </summary>
    private enum LicenseFunctionID
    {
      /// <summary>
      /// These values are passed straight to GetProcAddress as the name argument, so they act as
      /// export ordinals rather than names. They must match the ordinals the license DLL exports,
      /// or every lookup returns zero or reaches the wrong function.
      /// </summary>
      GetCompanyInfo = 1,
      GetControlLicensed = 2,
      IsSerialValid = 3,
      IsEditorValid = 4,
      IsUtilityLicensed = 5,
      IsControlVersionLicensed = 6,
      IsUtilityVersionLicensed = 7,
      GetControlVersion = 8,
      GetUtilityVersion = 9,
      GetIndividualControlVersion = 10,
      IsIndividualControlVersionLicensed = 11,
      GetSerialNumbers = 12,
      CheckUtilityLicense = 13,
      IsUtilitySubscription = 14,
      IsControlSubscription = 15,
    }
    #endregion

    #region Structures

    /// <summary>
    /// Structure containing a function key.
    /// </summary>
    private struct FunctionKey
    {
      /// <summary>
      /// The function key.
      /// </summary>
      public uint dwKey;
      /// <summary>
      /// Word 1 of the function key.
      /// </summary>
      public ushort wKey1;
      /// <summary>
      /// Word 2 of the function key.
      /// </summary>
      public ushort wKey2;
      /// <summary>
      /// Word 3 of the function key.
      /// </summary>
      public ushort wKey3;
      /// <summary>
      /// Character 1 of the function key.
      /// </summary>
      public byte chKey1;
      /// <summary>
      /// Character 2 of the function key.
      /// </summary>
      public byte chKey2;
      /// <summary>
      /// Character 3 of the function key.
      /// </summary>
      public byte chKey3;
      /// <summary>
      /// Character 4 of the function key.
      /// </summary>
      public byte chKey4;
      /// <summary>
      /// Character 5 of the function key.
      /// </summary>
      public byte chKey5;
      /// <summary>
      /// Character 6 of the function key.
      /// </summary>
      public byte chKey6;

      /// <summary>
      /// Initializes a new instance of the <see cref="FunctionKey"/> struct.
      /// </summary>
      /// <param name="dwKey">The dw key.</param>
      /// <param name="wKeys">The w keys.</param>
      /// <param name="chKeys">The ch keys.</param>
      public FunctionKey(uint dwKey, ushort[] wKeys, byte[] chKeys)
      {
        // wKeys needs at least 3 elements and chKeys at least 6, or this throws
        // IndexOutOfRangeException; any extra elements are ignored. The struct is passed by ref
        // with the default sequential layout, so field order and types define the memory the DLL
        // reads.
        this.dwKey = dwKey;
        this.wKey1 = wKeys[0];
        this.wKey2 = wKeys[1];
        this.wKey3 = wKeys[2];
        this.chKey1 = chKeys[0];
        this.chKey2 = chKeys[1];
        this.chKey3 = chKeys[2];
        this.chKey4 = chKeys[3];
        this.chKey5 = chKeys[4];
        this.chKey6 = chKeys[5];
      }
    }
    #endregion

    #region Delegates

    /// <summary>
    /// The function signature for a pointer to the method <see cref="IsControlLicensed"/> meant to be stored in unmanaged memory.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate bool IsControlLicensedPtr([MarshalAs(UnmanagedType.I4)]ControlType type, ref FunctionKey key);

    /// <summary>
    /// The function signature for a pointer to the method <see cref="GetMaximimumLicensedControlVersion()"/> meant to be stored in unmanaged memory.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate int GetControlVersionPtr();

    /// <summary>
    /// The function signature for a pointer to the method <see cref="GetMaximimumLicensedControlVersion(ControlType)"/> meant to be stored in unmanaged memory.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate int GetIndControlVersionPtr(ControlType type);

    /// <summary>
    /// The function signature for a pointer to the method <see cref="GetSerialNumbers"/> meant to be stored in unmanaged memory.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void GetSerialNumbersPtr([MarshalAs(UnmanagedType.LPArray)]uint[] serials, uint size);

    /// <summary>
    /// The function signature for a pointer to the method <see cref="GetMaximumLicensedUtilityVersion(UtilityType)"/> meant to be stored in unmanaged memory.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate int GetUtilityVersionPtr(UtilityType type);

    /// <summary>
    /// The function signature for a pointer to the method <see cref="IsControlSubscription"/> meant to be stored in unmanaged memory.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate bool IsControlSubscriptionPtr(ControlType type);

    /// <summary>
    /// The function signature for a pointer to the method <see cref="IsControlVersionLicensed"/> meant to be stored in unmanaged memory.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate bool IsControlVersionLicensedPtr(uint version, ref FunctionKey key);

    /// <summary>
    /// The function signature for a pointer to the method <see cref="IsLanvelinEditorValid"/> meant to be stored in unmanaged memory.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate int IsEditorValidPtr(ref FunctionKey key);

    /// <summary>
    /// The function signature for a pointer to the method <see cref="IsControlVersionLicensed(ControlType,uint)"/> meant to be stored in unmanaged memory.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate bool IsIndControlVersionLicensedPtr(ControlType type, uint version, ref FunctionKey key);

    /// <summary>
    /// The function signature for a pointer to the method <see cref="GetCompanyInformation"/> meant to be stored in unmanaged memory.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate int GetCompanyInfoPtr([MarshalAs(UnmanagedType.LPStr)] StringBuilder info, ref FunctionKey key);

    /// <summary>
    /// The function signature for a pointer to the method <see cref="IsSerialNumberValid"/> meant to be stored in unmanaged memory.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate bool IsSerialValidPtr(ref FunctionKey key);

    /// <summary>
    /// The function signature for a pointer to the method <see cref="IsUtilityLicensed"/> meant to be stored in unmanaged memory.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate bool IsUtilityLicensedPtr(UtilityType type, ref FunctionKey key);

    /// <summary>
    /// The function signature for a pointer to the method <see cref="IsUtilitySubscription"/> meant to be stored in unmanaged memory.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate bool IsUtilitySubscriptionPtr(UtilityType type);

    /// <summary>
    /// The function signature for a pointer to the method <see cref="IsUtilityVersionLicensed(UtilityType,uint)"/> meant to be stored in unmanaged memory.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate bool IsUtilityVersionLicensedPtr(UtilityType type, uint version, ref FunctionKey key);

    #endregion

    #region ID References

    /// <summary>
    /// The function references.
    /// </summary>
    private FunctionKey serialFunctionKey;
    /// <summary>
    /// The information references.
    /// </summary>
    private FunctionKey infoFunctionKey;
    /// <summary>
    /// The license references.
    /// </summary>
    private FunctionKey licFunctionKey;
    /// <summary>
    /// The editor references.
    /// </summary>
    private FunctionKey editorFunctionKey;
    /// <summary>
    /// The utility references.
    /// </summary>
    private FunctionKey utilityFunctionKey;
    /// <summary>
    /// The version ole references.
    /// </summary>
    private FunctionKey versionOleFunctionKey;
    /// <summary>
    /// The version utility references.
    /// </summary>
    private FunctionKey versionUtilityFunctionKey;
    #endregion

    #region Variables

    /// <summary>
    /// The license DLL in memory.
    /// </summary>
    private IntPtr licenseHandle = IntPtr.Zero;

    /// <summary>
    /// Determines if this instance is active.
    /// </summary>
    /// <returns><c>true</c> if active; otherwise <c>false</c>.</returns>
    public override bool IsActive
    {
      get
      {
        // True only between a successful LoadLibrary in the constructor and Dispose. When it is
        // false, every query below returns its default.
        return licenseHandle != IntPtr.Zero;
      }
    }

    /// <summary>
    /// The collection of control id's.
    /// </summary>
    private static Dictionary<string, ControlInfo> controlIds = new Dictionary<string, ControlInfo>() 
      {
        {"LANVELIN OLE Button",           new ControlInfo(ControlType.Button)},
        {"LANVELIN OLE Editor",           new ControlInfo(ControlType.Editor)},
        {"LANVELIN OLE EditTable",        new ControlInfo(ControlType.EditTable)},
        {"LANVELIN OLE HyperLink",        new ControlInfo(ControlType.Hyperlink)},
        {"LANVELIN OLE Picture",          new ControlInfo(ControlType.Picture)},
        {"LANVELIN OLE StatusBar",        new ControlInfo(ControlType.StatusBar)},
        {"LANVELIN OLE Tab",              new ControlInfo(ControlType.Tab)},
        {"LANVELIN OLE ShortcutBar",      new ControlInfo(ControlType.ShortcutBar)},
        {"LANVELIN OLE ReportTable",      new ControlInfo(ControlType.ReportTable)},
        {"LANVELIN OLE Popup",            new ControlInfo(ControlType.Popup)},
        {"LANVELIN OLE Launcher",         new ControlInfo(ControlType.Launcher)},
        {"LANVELIN OLE Subclass",         new ControlInfo(ControlType.Subclass)},
        {"LANVELIN OLE Schedule",         new ControlInfo(ControlType.Schedule)},
        {"LANVELIN OLE DatePicker",       new ControlInfo(ControlType.DatePicker)},
        {"LANVELIN OLE Tree",             new ControlInfo(ControlType.Tree)},
        {"LANVELIN OLE PrintEVVONEX",        new ControlInfo(ControlType.PrintEvvonex)},
        {"LANVELIN OLE DirectConnect",    new ControlInfo(ControlType.DirectConnect)},
        {"LANVELIN OLE Splitter",         new ControlInfo(ControlType.Splitter)},
        {"LANVELIN OLE TabStrip",         new ControlInfo(ControlType.TabStrip)},
        {"LANVELIN OLE Host",             new ControlInfo(ControlType.Host)},
        {"LANVELIN OLE Panel",            new ControlInfo(ControlType.Panel)},
        {"LANVELIN OLE LCD",              new ControlInfo(ControlType.LCD)},
        {"LANVELIN OLE Sketch",           new ControlInfo(ControlType.Sketch)},
        {"LANVELIN OLE Signature",        new ControlInfo(ControlType.Signature)},
        {"LANVELIN OLE TCL",              new ControlInfo(ControlType.TCL)},
        {"LANVELIN OLE Calendar",         new ControlInfo(ControlType.Calendar)},
        {"LANVELIN OLE Ribbon",           new ControlInfo(ControlType.Ribbon)},
        {"LANVELIN OLE Preview",          new ControlInfo(ControlType.Preview)}
      };

    /// <summary>
    /// The collection of utility id's.
    /// </summary>
    private Dictionary<string, UtilityInfo> utilityIds = new Dictionary<string, UtilityInfo>() 
      {
        {"LANVELIN Editor",               new UtilityInfo(UtilityType.Editor, "LANVELIN Editor")},
        {"LANVELIN Launcher",             new UtilityInfo(UtilityType.Launcher, "LANVELIN Application Launcher")},
        {"LANVELIN Mail",                 new UtilityInfo(UtilityType.Mail, "LANVELIN Mail")},
        {"LANVELIN Zip",                  new UtilityInfo(UtilityType.Zip, "LANVELIN Zip Utility")},
        {"LANVELIN Unicode EVVONEX",         new UtilityInfo(UtilityType.EVVONEX, "LANVELIN Unicode EVVONEX")},
        {"LANVELIN Print",                new UtilityInfo(UtilityType.Print, "LANVELIN Print")},
        {"LANVELIN Mobile Repository",    new UtilityInfo(UtilityType.MobileRepository, "LANVELIN Mobile Repository")},
        {"LANVELIN Record Finder",        new UtilityInfo(UtilityType.RecordFinder, "LANVELIN Record Finder")},
        {"LANVELIN Controls",             new UtilityInfo(UtilityType.LANVELINControls, "LANVELIN ActiveX Controls")}
      };

    #endregion

    #region Import DLLs

    /// <summary>
    /// Loads the specified module into the address space of the calling process.
    /// </summary>
    /// <param name="lpLibFileName">Name of the file.</param>
    /// <returns>A handle to the module.</returns>
    [DllImport("kernel32.dll")]
    private static extern IntPtr LoadLibrary(string lpLibFileName);

    /// <summary>
    /// Retrieves the address of an exported function or variable from the specified dynamic-link library (DLL).
    /// </summary>
    /// <param name="hModule">The name of the DLL module that contains the function or variable.</param>
    /// <param name="lpProcName">The function or variable name. This value is case sensitive.</param>
    /// <returns>The address of the exported function or variable.</returns>
    [DllImport("kernel32.dll")]
    private static extern IntPtr GetProcAddress(IntPtr hModule, LicenseFunctionID lpProcName);

    /// <summary>
    /// Frees the loaded dynamic-link library (DLL) module and, if necessary, decrements its reference count. 
    /// When the reference count reaches zero, the module is unloaded from the address space of the calling process and the handle is no longer valid.
    /// </summary>
    /// <param name="hModule">A handle to the loaded library module. The LoadLibrary, LoadLibraryEx, GetModuleHandle, or GetModuleHandmeEx function returns this handle.</param>
    /// <returns><c>true</c> if successful; otherwise <c>false</c>.</returns>
    [DllImport("kernel32.dll")]
    private static extern bool FreeLibrary(IntPtr hModule);

    /// <summary>
    /// Retrieves the fully qualified path for the file that contains the specified module.
    /// </summary>
    /// <param name="hModule">A handle to the loaded module whose path is being requested. If this parameter is NULL, GetModuleFileName retrieves the path of the executable file of the current process.</param>
    /// <param name="info">A pointer to a buffer that receives the fully qualified path of the module.</param>
    /// <param name="size">The size of the buffer to receive the module filename, in characters.</param>
    /// <returns></returns>
    [DllImport("kernel32.dll")]
    private static extern uint GetModuleFileName(IntPtr hModule, [MarshalAs(UnmanagedType.LPStr)] StringBuilder info, uint size);
    #endregion

    #region Struct ControlInfo
    /// <summary>
    /// Information about the control types.
    /// </summary>
    private struct ControlInfo
    {
      /// <summary>
      /// The control type.
      /// </summary>
      public ControlType Type;
      /// <summary>
      /// The name of the control.
      /// </summary>
      public string Name;

      /// <summary>
      /// Initializes a new instance of the <see cref="ControlInfo"/> struct.
      /// </summary>
      /// <param name="type">The type.</param>
      public ControlInfo(ControlType type)
      {
        this.Type = type;
        // The name is built from the enum member name, so ControlType.PrintEvvonex gives "LANVELIN
        // PrintEvvonex Control", not the spelling used in the dictionary key.
        this.Name = string.Format("LANVELIN {0} Control", Type);
      }
    }
    #endregion

    #region Struct UtilityInfo
    /// <summary>
    /// Information about the utility types.
    /// </summary>
    private struct UtilityInfo
    {
      /// <summary>
      /// The utility type.
      /// </summary>
      public UtilityType Type;
      /// <summary>
      /// The name of the utility.
      /// </summary>
      public string Name;

      /// <summary>
      /// Initializes a new instance of the <see cref="UtilityInfo"/> struct.
      /// </summary>
      /// <param name="type">The type.</param>
      /// <param name="name">The name.</param>
      public UtilityInfo(UtilityType type, string name)
      {
        this.Type = type;
        this.Name = name;
      }
    }
    #endregion

    #region Struct SerialNumber
    /// <summary>
    /// Structure containing serial number information.
    /// </summary>
    public struct SerialNumber
    {
      /// <summary>
      /// Determines if the serial number is a partial match.
      /// </summary>
      public bool PartialMatch;
      /// <summary>
      /// the serial number.
      /// </summary>
      public uint Number;

      /// <summary>
      /// Initializes a new instance of the <see cref="SerialNumber"/> struct.
      /// </summary>
      /// <param name="partialMatch">If set to <c>true</c> [partial match].</param>
      /// <param name="serialNumber">The serial number.</param>
      public SerialNumber(bool partialMatch, uint serialNumber)
      {
        this.PartialMatch = partialMatch;
        this.Number = serialNumber;
      }

      /// <summary>
      /// Returns a <see cref="System.String"/> that represents this instance.
      /// </summary>
      /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
      public override string ToString()
      {
        // The trailing "*" on a partial serial is what License.IsSerialValid turns into a digit
        // wildcard. For example, partial 1234 gives "1234*" and a full 1234 gives "1234".
        if (!PartialMatch)
        {
          return Number.ToString();
        }
        else
        {
          return string.Format("{0}*", Number);
        }
      }
    }
    #endregion

    #region Functions

    /// <summary>
    /// Releases the resources in this instance.
    /// </summary>
    public override void Dispose()
    {
      // FreeLibrary only decrements the module's reference count. The handle is cleared so a
      // second Dispose does nothing and later queries return defaults instead of calling into a
      // freed module.
      if (this.licenseHandle != IntPtr.Zero)
      {
        LicenseDLL.FreeLibrary(this.licenseHandle);
        this.licenseHandle = IntPtr.Zero;
      }
    }

    /// <summary>
    /// Returns the company information.
    /// </summary>
    /// <value>The company information to display.</value>
    public override string CompanyInformationDisplay
    {
      get
      {
        return this.GetCompanyInformation();
      }
    }

    /// <summary>
    /// Returns the <see cref="ProductRecord">ProductRecord</see> with the specified id.
    /// </summary>
    /// <param name="productId">The product id to retrieve.</param>
    /// <value>The <see cref="ProductRecord">ProductRecord</see> for the specified id.</value>
    public override ProductRecord this[string productId]
    {
      get
      {
        // Any exception from the DLL calls, the date conversion or the Version constructor is
        // swallowed here, and the lookup falls through to the unlicensed record at the end.
        try
        {
          // Control ids are checked first, so an id present in both dictionaries would resolve as
          // a control.
          if (controlIds.ContainsKey(productId))
          {
            ControlInfo info = controlIds[productId];
            if (this.IsControlLicensed(info.Type))
            {
              // For a subscription, the same integer is treated as an internal date rather than a
              // version number.
              int version = this.GetMaximimumLicensedControlVersion(info.Type);
              if (this.IsControlSubscription(info.Type))
              {
                DateTime requestDate = Converter.FromInternalDate(version);
                // A converted date in year 9999 gets the ProductRecord(id, true) form instead of a
                // dated record.
                if (requestDate.Year == 9999)
                {
                  return new ProductRecord(productId, true);
                }
                else
                {
                  return new ProductRecord(productId, requestDate, false);
                }
              }
              else
              {
                // new Version throws ArgumentOutOfRangeException for a negative value, which the
                // catch below turns into the unlicensed record.
                unchecked {
                return new ProductRecord(productId, new Version(version, 0));
                }
              }
            }
          }
          else if (utilityIds.ContainsKey(productId))
          {
            // Utilities follow the same licensed, subscription and version steps as controls.
            UtilityInfo info = utilityIds[productId];
            if (this.IsUtilityLicensed(info.Type))
            {
              int version = this.GetMaximumLicensedUtilityVersion(info.Type);
              if (this.IsUtilitySubscription(info.Type))
              {
                DateTime requestDate = Converter.FromInternalDate(version);
                if (requestDate.Year == 9999)
                {
                  return new ProductRecord(productId, true);
                }
                else
                {
                  return new ProductRecord(productId, requestDate, false);
                }
              }
              else
              {
                unchecked {
                return new ProductRecord(productId, new Version(version, 0));
                }
              }
            }
          }
        }
        catch
        {
        }
        // Returned for an unknown id, an unlicensed product, or any exception above.
        return new ProductRecord(productId, false);
      }
    }

    /// <summary>
    /// Gets the serial numbers in the license file.
    /// </summary>
    /// <value>The serials.</value>
    public override string[] Serials
    {
      get
      {
        List<string> results = new List<string>();
        // Serials keep the order in which the DLL filled its buffer.
        foreach(LicenseDLL.SerialNumber item in this.GetSerialNumbers())
        {
          results.Add(item.ToString());
        }
        return results.ToArray();
      }
    }

    /// <summary>
    /// Gets the filepath of the loaded license.
    /// </summary>
    /// <value>The file path.</value>
    public override string FilePath
    {
      get
      {
        return this.GetLocation();
      }
    }

    /// <summary>
    /// Returns the company information.
    /// </summary>
    /// <returns>A string containing the company information.</returns>
    public string GetCompanyInformation()
    {
      string result = "";
      if (this.licenseHandle != IntPtr.Zero)
      {
        // The export is looked up and wrapped in a new delegate on every call; nothing is cached.
        IntPtr function = LicenseDLL.GetProcAddress(this.licenseHandle, LicenseFunctionID.GetCompanyInfo);
        if (function != IntPtr.Zero)
        {
          GetCompanyInfoPtr iscontrollicensed = (GetCompanyInfoPtr)Marshal.GetDelegateForFunctionPointer(
                        function, typeof(GetCompanyInfoPtr));
          // The first call, with a null buffer, returns the length needed, and 1 is added for the
          // terminating null. For example, a return of 20 gives a capacity of 21. The second call
          // then fills the buffer.
          StringBuilder buffer = new StringBuilder(iscontrollicensed(null, ref this.infoFunctionKey) + 1);
          iscontrollicensed(buffer, ref this.infoFunctionKey);
          result = buffer.ToString();
        }
      }
      return result;
    }

    /// <summary>
    /// Determines if the specified control is licensed.
    /// </summary>
    /// <param name="type">The control type.</param>
    /// <returns><c>true</c> if the specified license DLL is active and the control is licensed; otherwise <c>false</c>.</returns>
    public bool IsControlLicensed(ControlType type)
    {
      bool result = false;
      if (this.licenseHandle != IntPtr.Zero)
      {
        // Control licensing uses licFunctionKey; each query group passes its own key field by ref.
        IntPtr function = LicenseDLL.GetProcAddress(this.licenseHandle, LicenseFunctionID.GetControlLicensed);
        if (function != IntPtr.Zero)
        {
          IsControlLicensedPtr iscontrollicensed = (IsControlLicensedPtr)Marshal.GetDelegateForFunctionPointer(
                        function, typeof(IsControlLicensedPtr));
          result = iscontrollicensed(type, ref this.licFunctionKey);
        }
      }
      return result;
    }

    /// <summary>
    /// Determines if this specified serial number
    /// is valid.
    /// </summary>
    /// <returns><c>true</c> if the specified serial number is valid; otherwise <c>false</c>.</returns>
    public bool IsSerialNumberValid()
    {
      bool result = false;
      if (this.licenseHandle != IntPtr.Zero)
      {
        // Returns false when the DLL is not loaded or the export is missing, the same result as an
        // invalid serial.
        IntPtr function = LicenseDLL.GetProcAddress(this.licenseHandle, LicenseFunctionID.IsSerialValid);
        if (function != IntPtr.Zero)
        {
          IsSerialValidPtr isserialvalid = (IsSerialValidPtr)Marshal.GetDelegateForFunctionPointer(function, typeof(IsSerialValidPtr));
          result = isserialvalid(ref this.serialFunctionKey);
        }
      }
      return result;
    }

    /// <summary>
    /// Determines if the specified utility is licensed.
    /// </summary>
    /// <param name="type">The type of utility to check.</param>
    /// <returns><c>true</c> if the utility is licensed; otherwise <c>false</c>.</returns>
    public bool IsUtilityLicensed(UtilityType type)
    {
      bool result = false;
      if (this.licenseHandle != IntPtr.Zero)
      {
        // Utility licensing uses utilityFunctionKey.
        IntPtr function = LicenseDLL.GetProcAddress(this.licenseHandle, LicenseFunctionID.IsUtilityLicensed);
        if (function != IntPtr.Zero)
        {
          IsUtilityLicensedPtr isutilitylicensed = (IsUtilityLicensedPtr)Marshal.GetDelegateForFunctionPointer(function, typeof(IsUtilityLicensedPtr));
          result = isutilitylicensed(type, ref this.utilityFunctionKey);
        }
      }
      return result;
    }

    /// <summary>
    /// Determines if the specified control version is licensed.
    /// </summary>
    /// <param name="version">The control version to check.</param>
    /// <returns><c>true</c> if the control version is licensed; otherwise <c>false</c>.</returns>
    public bool IsControlVersionLicensed(uint version)
    {
      bool result = false;
      if (this.licenseHandle != IntPtr.Zero)
      {
        IntPtr function = LicenseDLL.GetProcAddress(this.licenseHandle, LicenseFunctionID.IsControlVersionLicensed);
        if (function != IntPtr.Zero)
        {
          IsControlVersionLicensedPtr iscontrolverlic = (IsControlVersionLicensedPtr)Marshal.GetDelegateForFunctionPointer(
                        function, typeof(IsControlVersionLicensedPtr));
          // The control version checks pass versionOleFunctionKey.
          result = iscontrolverlic(version, ref this.versionOleFunctionKey);
        }
      }
      return result;
    }

    /// <summary>
    /// Determines if the specified utility version is licensed.
    /// </summary>
    /// <param name="type">The utility type to check.</param>
    /// <param name="version">The utility version to check.</param>
    /// <returns><c>true</c> if the utility version is licensed; otherwise <c>false</c>.</returns>
    public bool IsUtilityVersionLicensed(UtilityType type, uint version)
    {
      bool result = false;
      if (this.licenseHandle != IntPtr.Zero)
      {
        IntPtr function = LicenseDLL.GetProcAddress(this.licenseHandle, LicenseFunctionID.IsUtilityVersionLicensed);
        if (function != IntPtr.Zero)
        {
          IsUtilityVersionLicensedPtr isutilverlc = (IsUtilityVersionLicensedPtr)Marshal.GetDelegateForFunctionPointer(
                        function, typeof(IsUtilityVersionLicensedPtr));
          // This call passes versionOleFunctionKey as well.
          result = isutilverlc(type, version, ref this.versionOleFunctionKey);
        }
      }
      return result;
    }

    /// <summary>
    /// Determines if the editor is valid.
    /// </summary>
    /// <returns>The value returned by the license DLL; otherwise 0 if the license DLL is not loaded.</returns>
    public int IsLanvelinEditorValid()
    {
      // The DLL's raw integer is returned unchanged. A 0 is indistinguishable from "DLL not loaded
      // or export missing".
      int result = 0;
      if (this.licenseHandle != IntPtr.Zero)
      {
        IntPtr function = LicenseDLL.GetProcAddress(this.licenseHandle, LicenseFunctionID.IsEditorValid);
        if (function != IntPtr.Zero)
        {
          IsEditorValidPtr iseditorvalid = (IsEditorValidPtr)Marshal.GetDelegateForFunctionPointer(function, typeof(IsEditorValidPtr));
          result = iseditorvalid(ref this.editorFunctionKey);
        }
      }
      return result;
    }

    /// <summary>
    /// Gets the maximimum licensed control version.
    /// </summary>
    /// <returns>The maximimum licensed control version; otherwise 0 if control is not licensed.</returns>
    public int GetMaximimumLicensedControlVersion()
    {
      int result = 0;
      if (this.licenseHandle != IntPtr.Zero)
      {
        // This overload takes no control type; the per-control query uses a different ordinal.
        IntPtr function = LicenseDLL.GetProcAddress(this.licenseHandle, LicenseFunctionID.GetControlVersion);
        if (function != IntPtr.Zero)
        {
          GetControlVersionPtr iscontrollicensed = (GetControlVersionPtr)Marshal.GetDelegateForFunctionPointer(
                        function, typeof(GetControlVersionPtr));
          result = iscontrollicensed();
        }
      }
      return result;
    }

    /// <summary>
    /// Gets the maximum licensed utility version.
    /// </summary>
    /// <param name="type">The type of utility.</param>
    /// <returns>The maximum licensed utility version; otherwise 0 if the utility is not licensed.</returns>
    public int GetMaximumLicensedUtilityVersion(UtilityType type)
    {
      int result = 0;
      if (this.licenseHandle != IntPtr.Zero)
      {
        IntPtr function = LicenseDLL.GetProcAddress(this.licenseHandle, LicenseFunctionID.GetUtilityVersion);
        if (function != IntPtr.Zero)
        {
          GetUtilityVersionPtr isutilitylicensed = (GetUtilityVersionPtr)Marshal.GetDelegateForFunctionPointer(function, typeof(GetUtilityVersionPtr));
          // 0 is returned when the DLL or export is unavailable. The indexer passes this value to
          // Version or to the date conversion.
          result = isutilitylicensed(type);
        }
      }
      return result;
    }

    /// <summary>
    /// Gets the maximimum licensed version of the specified control.
    /// </summary>
    /// <param name="type">The control to check.</param>
    /// <returns>The maximum licensed version of the control; otherwise 0 if the control is not licensed.</returns>
    public int GetMaximimumLicensedControlVersion(ControlType type)
    {
      int result = 0;
      if (this.licenseHandle != IntPtr.Zero)
      {
        IntPtr function = LicenseDLL.GetProcAddress(this.licenseHandle, LicenseFunctionID.GetIndividualControlVersion);
        if (function != IntPtr.Zero)
        {
          GetIndControlVersionPtr getindcntrlver = (GetIndControlVersionPtr)Marshal.GetDelegateForFunctionPointer(
                        function, typeof(GetIndControlVersionPtr));
          // For subscription controls, the indexer treats this value as an internal date, not a
          // version.
          result = getindcntrlver(type);
        }
      }
      return result;
    }

    /// <summary>
    /// Determines if the specified control version is licensed.
    /// </summary>
    /// <param name="type">The control to check.</param>
    /// <param name="version">The control version to check.</param>
    /// <returns><c>true</c> if the control version is licensed; otherwise <c>false</c>.</returns>
    public bool IsControlVersionLicensed(ControlType type, uint version)
    {
      bool result = false;
      if (this.licenseHandle != IntPtr.Zero)
      {
        IntPtr function = LicenseDLL.GetProcAddress(this.licenseHandle, LicenseFunctionID.IsIndividualControlVersionLicensed);
        if (function != IntPtr.Zero)
        {
          IsIndControlVersionLicensedPtr isindcontrolverlic = (IsIndControlVersionLicensedPtr)Marshal.GetDelegateForFunctionPointer(
                        function, typeof(IsIndControlVersionLicensedPtr));
          result = isindcontrolverlic(type, version, ref this.versionOleFunctionKey);
        }
      }
      return result;
    }

    /// <summary>
    /// Gets the serial numbers.
    /// </summary>
    /// <returns>A collection of serial numbers.</returns>
    public List<SerialNumber> GetSerialNumbers()
    {
      List<SerialNumber> results = new List<SerialNumber>();
      if (this.licenseHandle != IntPtr.Zero)
      {
        IntPtr function = LicenseDLL.GetProcAddress(this.licenseHandle, LicenseFunctionID.GetSerialNumbers);
        if (function != IntPtr.Zero)
        {
          GetSerialNumbersPtr getserialnumbers = (GetSerialNumbersPtr)Marshal.GetDelegateForFunctionPointer(function, typeof(GetSerialNumbersPtr));
          // 64 elements are allocated and 64 is passed as the size, which allows at most 32 pairs.
          uint[] buffer = new uint[64];
          getserialnumbers(buffer, 64);

          // Mix loop iterator because serial numbers come in pairs.
          for (int index = 0; index < 64; index++)
          {
            // index advances twice per pass, reading a flag followed by a number. For example, {1,
            // 1234, 0, 5678, 0, 0, ...} yields "1234*" and then "5678". Because 64 is even, the
            // second read never goes past element 63.
            uint partialMatch = buffer[index++];
            uint serialNumber = buffer[index];

            // serialNumber is unsigned, so this only catches zero, which ends the list; any pairs
            // after the first zero are ignored.
            if (serialNumber <= 0)
            {
              break;
            }
            // Any non-zero flag counts as a partial match.
            results.Add(new SerialNumber(partialMatch > 0 ? true : false, serialNumber));
          }
        }
      }
      return results;
    }

    /// <summary>
    /// Determines if the utility is a subscription.
    /// </summary>
    /// <param name="type">The utility to test.</param>
    /// <returns><c>true</c> if subscription; otherwise <c>false</c>.</returns>
    public bool IsUtilitySubscription(UtilityType type)
    {
      bool result = false;
      if (this.licenseHandle != IntPtr.Zero)
      {
        // First attempt to get the function.
        IntPtr function = LicenseDLL.GetProcAddress(this.licenseHandle, LicenseFunctionID.IsUtilitySubscription);
        if (function != IntPtr.Zero)
        {
          // We were able to retrieve the function so create a delegate.
          IsUtilitySubscriptionPtr isutilitysubscription = (IsUtilitySubscriptionPtr)Marshal.GetDelegateForFunctionPointer(function, typeof(IsUtilitySubscriptionPtr));
          // False is returned when the DLL is not loaded or the export is missing, so such a
          // utility takes the version path in the indexer.
          result = isutilitysubscription(type);
        }
      }
      return result;
    }

    /// <summary>
    /// Determines if the control is a subscription.
    /// </summary>
    /// <param name="type">The control to test.</param>
    /// <returns><c>true</c> if subscription; otherwise <c>false</c>.</returns>
    public bool IsControlSubscription(ControlType type)
    {
      bool result = false;
      if (this.licenseHandle != IntPtr.Zero)
      {
        // First attempt to get the function.
        IntPtr function = LicenseDLL.GetProcAddress(this.licenseHandle, LicenseFunctionID.IsControlSubscription);
        if (function != IntPtr.Zero)
        {
          // We were able to retrieve the function so create a delegate.
          IsControlSubscriptionPtr isutilitysubscription = (IsControlSubscriptionPtr)Marshal.GetDelegateForFunctionPointer(function, typeof(IsControlSubscriptionPtr));
          // As for utilities, a missing export makes the indexer treat the control as versioned
          // rather than as a subscription.
          result = isutilitysubscription(type);
        }
      }
      return result;
    }

    /// <summary>
    /// Gets the location of the license dll.
    /// </summary>
    /// <returns>The full path of the license dll.</returns>
    public string GetLocation()
    {
      string result = "";
      if (this.licenseHandle != IntPtr.Zero)
      {
        // The buffer holds 256 characters; GetModuleFileName truncates any longer path to fit.
        StringBuilder buffer = new StringBuilder(256);
        LicenseDLL.GetModuleFileName(this.licenseHandle, buffer, 256);
        result = buffer.ToString();
      }
      return result;
    }
    #endregion

    #region Static Methods

    /// <summary>
    /// Gets the type from identifier.
    /// </summary>
    /// <param name="id">The identifier.</param>
    /// <returns>A <see cref="ControlType">ControlType</see> for the specified id.</returns>
    public static ControlType GetTypeFromId(string id)
    {
      ControlInfo info;
      // When the id is unknown, TryGetValue leaves info at its default, so the result is
      // ControlType.Button (value 0) rather than an error.
      LicenseDLL.controlIds.TryGetValue(id, out info);
      return info.Type;
    }
    #endregion

    #region Constructors / Decontructors

    /// <summary>
    /// Initializes a new instance of the <see cref="LicenseDLL"/> class.
    /// </summary>
    public LicenseDLL()
    {
      //
      // Setup all the different keys for the functions
      //
      this.serialFunctionKey = new FunctionKey(0x00000000, new ushort[] { 0x0000, 0x0000, 0x0000 }, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
      // Key use by query: serial for IsSerialNumberValid, info for company information, lic for
      // control licensing, editor for the editor check, utility for utility licensing, versionOle
      // for version checks.
      this.infoFunctionKey = new FunctionKey(0x00000000, new ushort[] { 0x0000, 0x0000, 0x0000 }, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
      this.licFunctionKey = new FunctionKey(0x00000000, new ushort[] { 0x0000, 0x0000, 0x0000 }, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
      this.editorFunctionKey = new FunctionKey(0x00000000, new ushort[] { 0x0000, 0x0000, 0x0000 }, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
      this.utilityFunctionKey = new FunctionKey(0x00000000, new ushort[] { 0x0000, 0x0000, 0x0000 }, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
      this.versionOleFunctionKey = new FunctionKey(0x00000000, new ushort[] { 0x0000, 0x0000, 0x0000 }, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
      this.versionUtilityFunctionKey = new FunctionKey(0x00000000, new ushort[] { 0x0000, 0x0000, 0x0000 }, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
      // The field initializer makes this always true in the constructor. LoadLibrary returns zero
      // on failure instead of throwing, which leaves the instance inactive. Each instance adds one
      // reference to the module, and Dispose releases it.
      if (this.licenseHandle == IntPtr.Zero)
      {
        // Load the library.
        this.licenseHandle = LicenseDLL.LoadLibrary("LANVELINLicense.dll");
      }
    }
    #endregion
  }
}
#endregion
