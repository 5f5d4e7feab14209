// Stand-in for the fax server's COM classes (the server side of 003's ServerConnection, UserGroup,
// FaxUser and ReceivedFax), which cannot be had here. It is created by its ProgID, works on the
// file faxserver.xml in the folder named by the environment variable FAXSERVER_STUB_DATA and
// writes the imported marks back to it. The file's form (sample/faxserver.xml):
//
//   <faxServer name="FAXSERVER">                          the server name Open expects
//     <group id="SALES" name="Sales">
//       <user id="ALICE" name="Alice Archer" password="..."/>
//     </group>
//     <fax handle="101" owner="ALICE" status="6" date="2024-03-04T09:15:00" image="101.tif" imported="false">
//       <field name="FromFaxNumber">(555) 0100</field>     the fields GetField answers
//     </fax>
//   </faxServer>
//
// image names a TIFF file in the same folder.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using RFCOMAPILib;

namespace FaxServerStub
{
    [ProgId("RFCOMAPILib.ServerConnection")]
    public class Connection : ServerConnection
    {
        private const int E_FAIL = unchecked((int)0x80004005);
        private string _serverName;
        private string _userID;
        private string _password;
        private BoolType _useNTAuthentication;
        private bool _open;

        public string ServerName { set { this._serverName = value; } }
        public string UserID { set { this._userID = value; } }
        public string Password { set { this._password = value; } }
        public BoolType UseNTAuthentication { set { this._useNTAuthentication = value; } }

        /// <summary>
        /// Signs in: the server name must be the data's, and the user must exist with this
        /// password (or, with NT authentication, be the account this process runs as).
        /// </summary>
        public void Open()
        {
            XElement root = Data.Load().Root;
            bool nt = this._useNTAuthentication == BoolType.True;
            string account = nt ? Environment.UserName : this._userID;
            XElement user = root.Elements("group").Elements("user").FirstOrDefault(u => string.Equals((string)u.Attribute("id"), account, StringComparison.OrdinalIgnoreCase));
            if (!string.Equals((string)root.Attribute("name"), this._serverName, StringComparison.OrdinalIgnoreCase))
            {
                throw new COMException(string.Format("Fax server '{0}' not found.", this._serverName), E_FAIL);
            }
            if (user == null || (!nt && (string)user.Attribute("password") != this._password))
            {
                throw new COMException("Invalid user name or password.", E_FAIL);
            }
            this._open = true;
        }

        public void Close()
        {
            this._open = false;
        }

        public UserGroup[] Groups
        {
            get { return this.root().Elements("group").Select(g => (UserGroup)new Group(g)).ToArray(); }
        }

        public FaxUser[] Users
        {
            get { return this.root().Elements("group").Elements("user").Select(u => (FaxUser)new User(u)).ToArray(); }
        }

        public string[] FaxFieldNames
        {
            get { return this.root().Elements("fax").Elements("field").Select(f => (string)f.Attribute("name")).Distinct().ToArray(); }
        }

        public ReceivedFax[] GetFaxes(string UserID, BoolType IncludeImported)
        {
            return this.root().Elements("fax")
                .Where(f => (string)f.Attribute("owner") == UserID && (IncludeImported == BoolType.True || !(bool)f.Attribute("imported")))
                .Select(f => (ReceivedFax)new Fax(f)).ToArray();
        }

        public ReceivedFax GetFax(int Handle)
        {
            XElement fax = this.root().Elements("fax").FirstOrDefault(f => (int)f.Attribute("handle") == Handle);
            return fax == null ? null : new Fax(fax);
        }

        private XElement root()
        {
            if (!this._open)
            {
                throw new COMException("The fax server connection is not open.", E_FAIL);
            }
            return Data.Load().Root;
        }
    }

    public class Group : UserGroup
    {
        private readonly XElement _group;

        public Group(XElement group)
        {
            this._group = group;
        }

        public string ID { get { return (string)this._group.Attribute("id"); } }
        public string Name { get { return (string)this._group.Attribute("name"); } }
    }

    public class User : FaxUser
    {
        private readonly XElement _user;

        public User(XElement user)
        {
            this._user = user;
        }

        public string ID { get { return (string)this._user.Attribute("id"); } }
        public string Name { get { return (string)this._user.Attribute("name"); } }
        public string GroupID { get { return (string)this._user.Parent.Attribute("id"); } }
    }

    /// <summary>
    /// A fax as it was read; putting Imported writes the mark to the data file.
    /// </summary>
    public class Fax : ReceivedFax
    {
        private readonly XElement _fax;

        public Fax(XElement fax)
        {
            this._fax = fax;
        }

        public int Handle { get { return (int)this._fax.Attribute("handle"); } }
        public DateTime Date { get { return (DateTime)this._fax.Attribute("date"); } }
        public int Status { get { return (int)this._fax.Attribute("status"); } }
        public string XML { get { return this._fax.ToString(); } }
        public byte[] Image { get { return File.ReadAllBytes(Path.Combine(Data.Folder, (string)this._fax.Attribute("image"))); } }

        public BoolType Imported
        {
            get { return (bool)this._fax.Attribute("imported") ? BoolType.True : BoolType.False; }
            set
            {
                bool imported = value == BoolType.True;
                lock (Data.FileLock)
                {
                    XDocument data = Data.Load();
                    data.Root.Elements("fax").First(f => (int)f.Attribute("handle") == this.Handle).SetAttributeValue("imported", imported);
                    data.Save(Data.FilePath);
                }
                this._fax.SetAttributeValue("imported", imported);
            }
        }

        public string GetField(string Name)
        {
            return (string)this._fax.Elements("field").FirstOrDefault(f => (string)f.Attribute("name") == Name) ?? string.Empty;
        }
    }

    internal static class Data
    {
        internal static readonly object FileLock = new object();

        internal static string Folder
        {
            get { return Environment.GetEnvironmentVariable("FAXSERVER_STUB_DATA") ?? "."; }
        }

        internal static string FilePath
        {
            get { return Path.Combine(Data.Folder, "faxserver.xml"); }
        }

        internal static XDocument Load()
        {
            lock (Data.FileLock)
            {
                return XDocument.Load(Data.FilePath);
            }
        }
    }
}
