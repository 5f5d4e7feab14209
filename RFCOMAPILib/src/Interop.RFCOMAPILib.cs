/*
 * Declares the managed view of a COM automation library: dual interfaces the runtime binds to COM
 * objects, and enums whose integer values cross that boundary. ServerConnection is the entry
 * point; after Open it hands out UserGroup and FaxUser arrays, field names, and ReceivedFax
 * objects from GetFaxes or GetFax, and Close ends the session. Printer, User and PhoneItemGroup
 * share a shape of ID and Handle properties, Save and Delete, and XML round-tripping through
 * SaveToXML, ReadFromXML and an XML property. Strings travel as BSTRs and arrays as SAFEARRAYs,
 * and the enums travel as their plain integers.
 */
namespace RFCOMAPILib {
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System;

    /// <summary>
    /// Each member binds two ways: early-bound calls go through vtable slots taken in declaration
    /// order, with a getter and a setter each taking a slot of its own, while late-bound IDispatch
    /// calls use the DispId. Reordering members or accessors breaks the early-bound path even when
    /// every DispId stays right.
    /// </summary>
    [ComImport]
    [Guid("59800B02-BBA4-40CC-A8F7-DCE63578F53B")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface Printer {
        /// <summary>
        /// DispId 0 is the automation default member, so late-bound callers that read the object as
        /// a plain value get this string.
        /// </summary>
        [DispId(0)]
        string ID {
            // The return MarshalAs turns the COM BSTR into a managed string, and the runtime frees
            // the BSTR once it has been converted.
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            // The setter is declared after the getter so its vtable slot follows the getter's;
            // both share DispId 0, and the invoke kind tells them apart.
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Handle has a getter only, so it takes one slot and cannot be assigned from managed code.
        /// </summary>
        [DispId(1)]
        int Handle {
            [DispId(1)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Save();

        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Delete();

        [DispId(6)]
        string Description {
            [DispId(6)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(6)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(7)]
        string ServerName {
            [DispId(7)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(7)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Optional values are fixed into each calling assembly: leaving out the last three
        /// arguments sends True, 0 and True, and a changed default here only takes effect once
        /// callers are rebuilt.
        /// </summary>
        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SaveToXML([In, MarshalAs(UnmanagedType.BStr)] string XMLFileName, [In] BoolType IncludeXMLHeaderFooter = BoolType.True, [In] int RecordLevel = 0, [In] BoolType DeleteFile = BoolType.True);

        [DispId(13)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ReadFromXML([In, MarshalAs(UnmanagedType.BStr)] string XMLFileName);

        [DispId(14)]
        string XML {
            [DispId(14)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(14)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// IndexerName publishes this as a parameterized property named XMLEx to COM and other
        /// languages, while C# callers write printer[BoolType.True, 0]; with a getter only, it
        /// cannot be assigned.
        /// </summary>
        [IndexerName("XMLEx")]
        [DispId(15)]
        string this[[In] BoolType IncludeXMLHeaderFooter, [In] int RecordLevel] {
            [DispId(15)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }

    [ComImport]
    [Guid("3F2247A4-84F1-4CAA-90D8-69AA62CCEA8E")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [DefaultMember("PrinterID")]
    public interface PrintRequest {
        /// <summary>
        /// FHidden marks Raw as hidden in the type library, which keeps it out of object browsers;
        /// it still binds and can be read here.
        /// </summary>
        [DispId(12)]
        int Raw {
            [DispId(12)]
            [TypeLibFunc(TypeLibFuncFlags.FHidden)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Same four-argument shape and defaults as Printer.SaveToXML, but under DispId 15, so
        /// late-bound code cannot reuse one DispId per member name across these interfaces.
        /// </summary>
        [DispId(15)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SaveToXML([In, MarshalAs(UnmanagedType.BStr)] string XMLFileName, [In] BoolType IncludeXMLHeaderFooter = BoolType.True, [In] int RecordLevel = 0, [In] BoolType DeleteFile = BoolType.True);

        [DispId(16)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ReadFromXML([In, MarshalAs(UnmanagedType.BStr)] string XMLFileName);
    }

    /// <summary>
    /// With no explicit values, members take 0 upward in declaration order, pdDefault being 0 and
    /// pdShortEdge 3; those integers are what reach COM, so reordering the lines changes what is
    /// sent.
    /// </summary>
    public enum PrintDuplexType {
        pdDefault,
        pdSingle,
        pdLongEdge,
        pdShortEdge,
    }

    /// <summary>
    /// pjPCL is set to 1 and the rest count on from it, making pjCVL 5; default(PrintJobType) is
    /// therefore 0, which matches no named member.
    /// </summary>
    public enum PrintJobType {
        pjPCL = 1,
        pjPostScript,
        pjPCL2,
        pjPostScript2,
        pjCVL,
    }

    public enum PrintOutputBinType {
        poBinDefault,
        poBinUpper,
        poBinLower,
        poBinFinisher,
    }

    /// <summary>
    /// Numbered by position from ppszFitUSLetter at 0 to ppszFitNoScaling at 5.
    /// </summary>
    public enum PrintPaperSizeType {
        ppszFitUSLetter,
        ppszFitUSLegal,
        ppszFitA4,
        ppszFitLetterLegal,
        ppszFitA4Legal,
        ppszFitNoScaling,
    }

    /// <summary>
    /// Numbered by position from ppsDefault at 0 to ppsHighCapacityOrTray5 at 6.
    /// </summary>
    public enum PrintPaperSourceType {
        ppsDefault,
        ppsUpperOrTray1,
        ppsLowerOrTray2,
        ppsManual,
        ppsTray3,
        ppsMPTrayOrTray4,
        ppsHighCapacityOrTray5,
    }

    public enum PrintResolutionType {
        prHigh,
        prMedium,
        prLow,
    }

    public enum PrintSizeType {
        psDefault,
        psLetter,
        psLegal,
        psA4,
        psLetterLegal,
        psA4Legal,
    }

    /// <summary>
    /// The 29 members run by position from 0 for pNone to 28 for the last, so a member appended at
    /// the end keeps every existing value while one inserted in the middle shifts all later ones.
    /// </summary>
    public enum PrinterType {
        pNone,
        pLaserJet,
        pLaserJetII,
        pDeskJet,
        pLaserJetIII,
        pDeskJet500,
        pPostScriptLevel1,
        pLaserJet4,
        pPPDS,
        pXIP,
        pXeroxDCS20,
        pXeroxDCS35,
        pLaserJet3si,
        pLaserJet4si,
        pLaserJet5si,
        pATIImagePrinter,
        pLaserJet5siMopier,
        pXeroxN24,
        pXeroxDCS220,
        pXeroxDCS230,
        pXeroxDCS240,
        pXeroxDCS255,
        pXeroxDCS265,
        pXeroxRicoh250,
        pXeroxLaserJet8000,
        pXeroxGDI,
        pXeroxDCS460,
        pXeroxDCS470,
        pXeroxDCS480,
    }

    public enum ReceiveNotifyType {
        rnNone,
        rnOnce,
        rnPeriodically,
    }

    /// <summary>
    /// The explicit 2 on the third member matches what its position would give, and the explicit 4
    /// on rFile leaves 3 without a name; members after rFile count on from 5 up to 29 for the last,
    /// so (RouteType)3 is a value Enum.IsDefined reports as undefined.
    /// </summary>
    public enum RouteType {
        rRightFax,
        rCCMail,
        rMSMail = 2,
        rFile = 4,
        rOCR,
        rGroupWiseMail,
        rNotes,
        rXRoute,
        rTRS,
        rCallXPress,
        rExchange,
        rSMTP,
        rANI,
        rSAP1,
        rSAP2,
        rSAP3,
        rSAP4,
        rSAP5,
        rSAP6,
        rSAP7,
        rSAP8,
        rSAP9,
        rSAP10,
        rSAP11,
        rSAP12,
        rSAP13,
        rSAP14,
        rSAP15,
        rSAP16,
    }

    /// <summary>
    /// Carries the same ID, Handle, Save, Delete and XML members as Printer, but most sit under
    /// different DispIds, so a late-bound caller must look each one up per interface.
    /// </summary>
    [ComImport]
    [Guid("2AD3B468-CED5-40AC-A217-03BB3D8EA1AA")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface User {
        [DispId(0)]
        string ID {
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(1)]
        int Handle {
            [DispId(1)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Refresh();

        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Save();

        /// <summary>
        /// When the argument is left out, the caller sends 0; like the other defaults, that value
        /// lives in the calling code.
        /// </summary>
        [DispId(15)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Delete([In] int ParentWindow = 0);

        /// <summary>
        /// NewPassword crosses as a BSTR, and a null string reaches COM as a null BSTR.
        /// </summary>
        [DispId(16)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ChangePassword([In, MarshalAs(UnmanagedType.BStr)] string NewPassword);

        [DispId(124)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SaveToXML([In, MarshalAs(UnmanagedType.BStr)] string XMLFileName, [In] BoolType IncludeXMLHeaderFooter = BoolType.True, [In] int RecordLevel = 0, [In] BoolType DeleteFile = BoolType.True);

        [DispId(127)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ReadFromXML([In, MarshalAs(UnmanagedType.BStr)] string XMLFileName);

        [DispId(128)]
        string XML {
            [DispId(128)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(128)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Where Printer exposes its two-argument XML reader as an indexer, User declares it as a
        /// plain get_XMLEx method marked SpecialName, so C# callers invoke it by name with both
        /// arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        [DispId(129)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_XMLEx([In] BoolType IncludeXMLHeaderFooter, [In] int RecordLevel);

        /// <summary>
        /// The out parameters return all three settings in one call; each arrives as an integer
        /// cast to its enum, so a number the enums do not name still comes back, as an unnamed enum
        /// value.
        /// </summary>
        [DispId(156)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetSendNotification(out BoolType pValIncludeThumbnail, out ThumbnailType pValType, out ThumbnailPagesType pValPages);

        /// <summary>
        /// Takes the same three values in the same order that GetSendNotification returns them, so
        /// a caller can read all three, change one and write them back without disturbing the other
        /// two.
        /// </summary>
        [DispId(157)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetSendNotification([In] BoolType ValIncludeThumbnail, [In] ThumbnailType ValType, [In] ThumbnailPagesType ValPages);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(158)]
        void GetReceiveNotification(out BoolType pValIncludeThumbnail, out ThumbnailType pValType, out ThumbnailPagesType pValPages);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(159)]
        void SetReceiveNotification([In] BoolType ValIncludeThumbnail, [In] ThumbnailType ValType, [In] ThumbnailPagesType ValPages);
    }

    /// <summary>
    /// FirstPage is 0 and AllPages 1; the notification calls pass these integers.
    /// </summary>
    public enum ThumbnailPagesType {
        FirstPage,
        AllPages,
    }

    /// <summary>
    /// TIF is 0 and PDF 1.
    /// </summary>
    public enum ThumbnailType {
        TIF,
        PDF,
    }

    /// <summary>
    /// Each value is written out, so moving a line keeps its member's number; urfPNG stays 9.
    /// </summary>
    public enum UserRouteFormatType {
        urfDCX = 0,
        urfPCX = 1,
        urfTiffGroup3 = 2,
        urfTiffGroup4 = 3,
        urfGIF = 4,
        urfPDF = 5,
        urfPDFWithThumbnails = 6,
        urfCPC = 7,
        urfRFX = 8,
        urfPNG = 9,
    }

    /// <summary>
    /// False is 0 and True is 1, and default(BoolType) is False; a bool converts through the
    /// integer, as in (BoolType)(flag ? 1 : 0).
    /// </summary>
    public enum BoolType {
        False,
        True,
    }

    /// <summary>
    /// Declares no members of its own. It is the common type that the group indexer returns and
    /// that Add and Remove accept, and casting an item to PhoneItemGroup queries the COM object for
    /// that interface, throwing InvalidCastException if the object lacks it.
    /// </summary>
    [ComImport]
    [Guid("D7F899D6-087A-461F-96E4-0C19AAD41E5C")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface PhoneItem {
    }

    /// <summary>
    /// TypeOfPhoneItem reports these values; piElement is 0 and piGroup 1.
    /// </summary>
    public enum PhoneItemType {
        piElement,
        piGroup,
    }

    /// <summary>
    /// Inheriting IEnumerable lets foreach walk the group; the inherited PhoneItem is empty, so
    /// every member the group offers is declared here.
    /// </summary>
    [ComImport]
    [Guid("1FBB63BE-889D-4E36-809C-8AA32DA9BF3A")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface PhoneItemGroup : PhoneItem, System.Collections.IEnumerable {
        [DispId(1)]
        string ID {
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(1)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(2)]
        int Handle {
            [DispId(2)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Owner crosses as an interface pointer to a User object in both directions.
        /// </summary>
        [DispId(3)]
        User Owner {
            [DispId(3)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(3)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In, MarshalAs(UnmanagedType.Interface)]
            set;
        }

        [DispId(4)]
        PhoneItemType TypeOfPhoneItem {
            [DispId(4)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// These flags are BoolType rather than bool, so callers compare against BoolType.True
        /// instead of testing a truth value.
        /// </summary>
        [DispId(5)]
        BoolType IsPublished {
            [DispId(5)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(5)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            set;
        }

        [DispId(6)]
        BoolType IsExternallyPublished {
            [DispId(6)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(6)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            set;
        }

        [DispId(7)]
        BoolType IsReadOnly {
            [DispId(7)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(7)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            set;
        }

        [DispId(8)]
        BoolType IsHiddenFromCCList {
            [DispId(8)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(8)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            set;
        }

        [DispId(9)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Save();

        [DispId(10)]
        int Raw {
            [DispId(10)]
            [TypeLibFunc(TypeLibFuncFlags.FHidden)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Delete();

        [DispId(12)]
        BoolType IsCertifiedDeliveryEnabled {
            [DispId(12)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(12)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            set;
        }

        [DispId(13)]
        BoolType IsEmailRecipient {
            [DispId(13)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(13)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            set;
        }

        /// <summary>
        /// DispId -4 is the automation id for a new enumerator. The custom marshaler wraps the
        /// returned variant enumerator as an IEnumerator, and new hides IEnumerable's GetEnumerator
        /// so that foreach on this type binds here.
        /// </summary>
        [DispId(-4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new System.Collections.IEnumerator GetEnumerator();

        /// <summary>
        /// Index is marshaled as a VARIANT, so the runtime type of the object passed picks the
        /// variant type sent; which types and values the server accepts is not fixed by this
        /// declaration.
        /// </summary>
        [DispId(0)]
        PhoneItem this[[In, MarshalAs(UnmanagedType.Struct)] object Index] {
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(100)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Add([In, MarshalAs(UnmanagedType.Interface)] PhoneItem NewPhoneItem);

        /// <summary>
        /// Each read calls into the COM object; no count is kept on the managed side.
        /// </summary>
        [DispId(101)]
        int Count {
            [DispId(101)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(102)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Load();

        [DispId(103)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Remove([In, MarshalAs(UnmanagedType.Interface)] PhoneItem phoneItemToRemove);

        [DispId(104)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RemoveAll();

        /// <summary>
        /// Same four-argument shape and defaults as Printer.SaveToXML, here under DispId 105.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(105)]
        void SaveToXML([In, MarshalAs(UnmanagedType.BStr)] string XMLFileName, [In] BoolType IncludeXMLHeaderFooter = BoolType.True, [In] int RecordLevel = 0, [In] BoolType DeleteFile = BoolType.True);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(106)]
        void ReadFromXML([In, MarshalAs(UnmanagedType.BStr)] string XMLFileName);
    }

    /// <summary>
    /// A connection to the fax server, created by ProgID. The four settings are put before Open,
    /// which signs in; the other members need an open connection. GetFax gives null for an unknown
    /// handle.
    /// </summary>
    [ComImport]
    [Guid("E73E9AE5-2593-4440-BCA1-295287DA99D4")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface ServerConnection {
        /// <summary>
        /// ServerName, UserID, Password and UseNTAuthentication have setters only, so values put
        /// here cannot be read back through this interface.
        /// </summary>
        [DispId(1)]
        string ServerName {
            [DispId(1)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(2)]
        string UserID {
            [DispId(2)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(3)]
        string Password {
            [DispId(3)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(4)]
        BoolType UseNTAuthentication {
            [DispId(4)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            set;
        }

        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Open();

        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Close();

        /// <summary>
        /// The SAFEARRAY of dispatch pointers becomes a managed array holding one UserGroup per
        /// element.
        /// </summary>
        [DispId(7)]
        UserGroup[] Groups {
            [DispId(7)]
            [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_DISPATCH)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Marshaled like Groups, into a FaxUser array.
        /// </summary>
        [DispId(8)]
        FaxUser[] Users {
            [DispId(8)]
            [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_DISPATCH)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// The names ReceivedFax.GetField answers.
        /// </summary>
        [DispId(9)]
        string[] FaxFieldNames {
            // The SAFEARRAY of BSTRs becomes a managed string array.
            [DispId(9)]
            [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// UserID goes out as a BSTR, and the SAFEARRAY of dispatch pointers that comes back
        /// becomes a ReceivedFax array.
        /// </summary>
        [DispId(10)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_DISPATCH)]
        ReceivedFax[] GetFaxes([In, MarshalAs(UnmanagedType.BStr)] string UserID, [In] BoolType IncludeImported);

        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ReceivedFax GetFax([In] int Handle);
    }

    /// <summary>
    /// ID and Name have getters only, so a UserGroup can be read but not changed through this
    /// interface.
    /// </summary>
    [ComImport]
    [Guid("6D5C2D9F-0AB2-45F3-82DB-CB8858C52A1E")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface UserGroup {
        [DispId(0)]
        string ID {
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(1)]
        string Name {
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }

    /// <summary>
    /// GroupID is the ID of the user's group, empty for a user in no group.
    /// </summary>
    [ComImport]
    [Guid("0ABB0333-319B-4559-B064-17BA0CC7F47B")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface FaxUser {
        [DispId(0)]
        string ID {
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(1)]
        string Name {
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(2)]
        string GroupID {
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }

    /// <summary>
    /// A received fax. Putting Imported records the mark on the server at once. Image is the fax
    /// image as TIFF bytes.
    /// </summary>
    [ComImport]
    [Guid("47E6B45E-3480-4899-B159-B211A4935EF7")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface ReceivedFax {
        [DispId(0)]
        int Handle {
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Crosses as an automation DATE, which holds no time zone, so the DateTime carries no
        /// offset information.
        /// </summary>
        [DispId(1)]
        DateTime Date {
            [DispId(1)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Passed through as a raw integer with no enum here, so interpreting its values is left to
        /// the caller.
        /// </summary>
        [DispId(2)]
        int Status {
            [DispId(2)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Getter and setter share DispId 3, and the setter's slot follows the getter's.
        /// </summary>
        [DispId(3)]
        BoolType Imported {
            [DispId(3)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(3)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            set;
        }

        [DispId(4)]
        string XML {
            [DispId(4)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// The SAFEARRAY of unsigned bytes becomes a managed byte array; every read calls through
        /// COM, so code that uses the image more than once can keep the array from a single read.
        /// </summary>
        [DispId(5)]
        byte[] Image {
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Gives an empty string for a field the fax does not have.
        /// </summary>
        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetField([In, MarshalAs(UnmanagedType.BStr)] string Name);
    }
}
