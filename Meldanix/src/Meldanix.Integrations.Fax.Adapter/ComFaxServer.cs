/*
 * Adapts the fax server's COM API to IFaxServer: a lazily opened ServerConnection serves user,
 * group, fax and field lookups, rule execution and marking faxes imported. Every ReceivedFax taken
 * from the server is either wrapped in a ComFax or released through ComFax.Release once it has
 * been read or marked. Callers must Dispose it to close the connection, after which the next use
 * opens a fresh one.
 */
using Meldanix.Integrations.Fax.Interfaces;
using Microsoft.VisualBasic;
using RFCOMAPILib;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Meldanix.Integrations.Fax.Adapter
{
    /// <summary>
    /// The fax server reached through its COM interface. The connection opens on first use with
    /// the configuration's server name and credentials and closes on Dispose.
    /// </summary>
    internal class ComFaxServer : IFaxServer
    {
        private const string ServerProgID = "RFCOMAPILib.ServerConnection";

        private FaxConnectorServiceConfiguration _configuration = null;
        private ServerConnection _server = null;

        internal ComFaxServer(FaxConnectorServiceConfiguration configuration)
        {
            this._configuration = configuration;
        }

        public FaxConnectorServiceConfiguration Configuration
        {
            get { return this._configuration; }
            // Replacing the configuration does not touch a connection already open; the new values
            // apply only after Dispose, when the next use reconnects.
            set { this._configuration = value; }
        }

        public FaxServerType FaxServerType
        {
            get { return FaxServerType.RightFax; }
        }

        private ServerConnection Server
        {
            get
            {
                if (this._server == null)
                {
                    // CreateObject builds the COM object from its ProgID at run time.
                    ServerConnection server = (ServerConnection)Interaction.CreateObject(ServerProgID);
                    server.ServerName = this._configuration.ServerName;
                    server.UserID = this._configuration.RightFaxUserName;
                    server.Password = this._configuration.RightFaxPassword;
                    server.UseNTAuthentication = this._configuration.UseNTAuthentication ? BoolType.True : BoolType.False;
                    server.Open();
                    // The field is set only after Open succeeds, so a failed open leaves it null
                    // and the next access tries again.
                    this._server = server;
                }
                return this._server;
            }
        }

        public ServerStatus Ping()
        {
            ServerStatus status = ServerStatus.Invalid;
            try
            {
                // Server throws rather than returning null, so only a failure to create or open
                // the connection leaves the status Invalid.
                if (this.Server != null)
                {
                    status = ServerStatus.Valid;
                }
            }
            catch (Exception)
            {
            }
            return status;
        }

        /// <summary>
        /// Runs the rules over each user's faxes that are not yet imported. The rules are tried in
        /// their order, each on the faxes its permissions grant that no earlier rule took.
        /// </summary>
        public List<IFax> ExecuteRules(RulesEngine engine)
        {
            List<IFax> loaded = new List<IFax>();
            FaxUser[] users = this.Server.Users;
            // Progress is written on the engine's status for each user, e.g. with three users
            // CurrentUserCount goes 1, 2, 3 against a TotalUserCount of 3.
            engine.Status.TotalUserCount = users.Length;
            for (int i = 0; i < users.Length && !engine.AbortProcessing; i++)
            {
                engine.Status.CurrentUserCount = i + 1;
                List<IFax> remaining = new List<IFax>();
                foreach (ReceivedFax fax in this.Server.GetFaxes(users[i].ID, BoolType.False))
                {
                    remaining.Add(new ComFax(fax));
                }
                // Every fax fetched is returned and counted as processed, whether or not a rule
                // takes it.
                loaded.AddRange(remaining);
                engine.Status.FaxesProcessed += remaining.Count;

                PermissionObject user = new PermissionObject(users[i].Name, users[i].ID, users[i].GroupID);
                foreach (FaxRule rule in engine.Rules)
                {
                    // Stops trying rules once every fax of this user has been taken or processing
                    // is aborted.
                    if (engine.AbortProcessing || remaining.Count == 0)
                    {
                        break;
                    }
                    if (rule.Permissions.HasPermission(user))
                    {
                        List<IFax> matches = rule.Execute(engine, remaining);
                        if (matches.Count > 0)
                        {
                            // Taking the matches out of remaining keeps later rules from archiving
                            // the same fax twice.
                            remaining.RemoveAll(matches.Contains);
                            engine.AddToPendingArchive(rule.ArchivalInfo, matches);
                        }
                    }
                }
            }
            return loaded;
        }

        /// <summary>
        /// Gets a fax by its handle, which may be an int, a long or a string; null when there is no
        /// such fax.
        /// </summary>
        public IFax GetFax(object ID)
        {
            // Convert.ToInt32 accepts an int, a long within range or a numeric string; null
            // converts to 0, a larger long throws OverflowException and a non-numeric string
            // FormatException.
            ReceivedFax fax = this.Server.GetFax(Convert.ToInt32(ID, CultureInfo.InvariantCulture));
            return fax == null ? null : new ComFax(fax);
        }

        public List<string> FaxPropertiesList
        {
            get { return new List<string>(this.Server.FaxFieldNames); }
        }

        public int MarkFaxesByHandles(bool Mark, List<object> faxHandles)
        {
            int changed = 0;
            foreach (object handle in faxHandles)
            {
                // Counts only the faxes whose mark actually changed: with three handles, one of
                // them already set as requested, the result is 2.
                changed += ComFaxServer.setMark(this.Server.GetFax(Convert.ToInt32(handle, CultureInfo.InvariantCulture)), Mark);
            }
            return changed;
        }

        /// <summary>
        /// Marks the faxes dated within the range of one user, of the users of one group (a
        /// permission object without a parent), or of all users when no permission object is given.
        /// </summary>
        public int MarkFaxes(bool markFax, PermissionObject permissionObject, DateTime startTime, DateTime endTime)
        {
            int changed = 0;
            bool allUsers = permissionObject == null || string.IsNullOrEmpty(permissionObject.ID);
            foreach (FaxUser user in this.Server.Users)
            {
                // A permission object without a ParentID is a group and is compared with each
                // user's GroupID; one with a parent is a user and is compared with the user's ID.
                if (!allUsers && permissionObject.ID != (string.IsNullOrEmpty(permissionObject.ParentID) ? user.GroupID : user.ID))
                {
                    continue;
                }
                foreach (ReceivedFax fax in this.Server.GetFaxes(user.ID, BoolType.True))
                {
                    // Both ends of the range are inclusive.
                    if (fax.Date >= startTime && fax.Date <= endTime)
                    {
                        changed += ComFaxServer.setMark(fax, markFax);
                    }
                    else
                    {
                        // Faxes outside the range are released here, those inside by setMark.
                        ComFax.Release(fax);
                    }
                }
            }
            return changed;
        }

        public HashSet<PermissionObject> PermissionObjects
        {
            get
            {
                HashSet<PermissionObject> permissionObjects = new HashSet<PermissionObject>();
                foreach (UserGroup group in this.Server.Groups)
                {
                    permissionObjects.Add(new PermissionObject(group.Name, group.ID, string.Empty));
                }
                foreach (FaxUser user in this.Server.Users)
                {
                    permissionObjects.Add(new PermissionObject(user.Name, user.ID, user.GroupID));
                }
                return permissionObjects;
            }
        }

        public List<string> UserList
        {
            get
            {
                // Returns user IDs, not names, read afresh from the server on each call.
                List<string> users = new List<string>();
                foreach (FaxUser user in this.Server.Users)
                {
                    users.Add(user.ID);
                }
                return users;
            }
        }

        public void Dispose()
        {
            if (this._server != null)
            {
                this._server.Close();
                ComFax.Release(this._server);
                // Clearing the field makes a second Dispose do nothing and lets the Server
                // property open a new connection later.
                this._server = null;
            }
        }

        /// <summary>
        /// Sets or clears the imported mark of a fax and releases it; 1 when the mark changed.
        /// </summary>
        private static int setMark(ReceivedFax fax, bool mark)
        {
            int changed = 0;
            BoolType value = mark ? BoolType.True : BoolType.False;
            // Writing the same value again is skipped, so that fax neither goes to the server nor
            // counts.
            if (fax != null && fax.Imported != value)
            {
                fax.Imported = value;
                changed = 1;
            }
            ComFax.Release(fax);
            return changed;
        }
    }
}
