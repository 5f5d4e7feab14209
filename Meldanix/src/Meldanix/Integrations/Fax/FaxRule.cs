using Meldanix.Integrations.Fax.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text.RegularExpressions;

namespace Meldanix.Integrations.Fax
{
    /// <summary>
    /// Defines a rule for faxes.
    /// </summary>
    public class FaxRule
    {
        /// <summary>
        /// Executes this rule against the provided faxes.
        /// </summary>
        /// <returns>The faxes that matched this rule.</returns>
        public List<IFax> Execute(RulesEngine engine, IEnumerable<IFax> faxes)
        {
            List<IFax> retVal = new List<IFax>();

            if (!this.Enabled) return retVal;

            foreach (IFax fax in faxes)
            {
                if(this.HonorProcessDateRange)
                {
                    // Both bounds are inclusive: a fax dated exactly on the start or end date is
                    // still processed.
                    if(fax.Date.CompareTo(this.ProcessStartDate) < 0 || fax.Date.CompareTo(this.ProcessEndDate) > 0)
                    {
                        continue;
                    }
                }

                bool inStateForProcessing = false;
                // A fax is considered only when its status is in this list, so an empty list makes
                // the rule match nothing.
                foreach (int status in this.FaxStatusesToArchive)
                {
                    if (fax.Status == status)
                    {
                        inStateForProcessing = true;
                        break;
                    }
                }
                if (!inStateForProcessing) continue;


                // Starts true so that a rule with no conditions matches every fax that passed the
                // date and status checks.
                bool doesRuleApply = true;

                // Conditions are combined with AND: the first one that fails rejects the fax.
                foreach (RuleCondition condition in this.Conditions)
                {
                    doesRuleApply = condition.Execute(fax);

                    if (!doesRuleApply)
                    {
                        break;
                    }
                }

                if (doesRuleApply) retVal.Add(fax);

                // The abort flag is checked after each fax, so a stop request returns the faxes
                // matched so far.
                if (engine.AbortProcessing)
                {
                    break;
                }
            }

            return retVal;
        }
        /// <summary>
        /// Gets or sets the value indicating if this rule is enabled.
        /// </summary>
        public bool Enabled { get; set; }
        /// <summary>
        /// Gets or sets the value that defines this rules archival information.
        /// </summary>
        public ArchivalSettings ArchivalInfo { get; set; }
        /// <summary>
        /// Gets or sets the value that defines which faxes the rule will evaluate.
        /// </summary>
        public List<int> FaxStatusesToArchive { get; set; }
        /// <summary>
        /// Gets or sets the list of conditions for this rule.
        /// </summary>
        public List<RuleCondition> Conditions { get; set; }
        /// <summary>
        /// Gets or sets the value of the rules permissions.
        /// </summary>
        public RulePermissions Permissions { get; set; }
        /// <summary>
        /// Gets/sets the boolean designating if this rule only processes
        /// faxes within a date range.
        /// </summary>
        public bool HonorProcessDateRange { get; set; }
        /// <summary>
        /// If this faxes creation timestamp is older than this date
        /// it won't be processed by this rule.
        /// </summary>
        public DateTime ProcessStartDate { get; set; }
        /// <summary>
        /// If this faxes creation timestamp is newer than this date
        /// it won't be processed by this rule.
        /// </summary>
        public DateTime ProcessEndDate { get; set; }
        /// <summary>
        /// Gets or sets the name of this rule.
        /// </summary>
        public string Name { get; set; }

        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Defines the permissions applied to faxes processed by this rule.
        /// </summary>
        public class RulePermissions
        {
            private HashSet<PermissionObject> permissionsMap = new HashSet<PermissionObject>();
            private HashSet<string> parentPermissionMap = new HashSet<string>();
            /// <summary>
            /// Indicates if the permission object is contained in this rules permissions.
            /// </summary>
            /// <param name="permissionObject">The permission to find.</param>
            /// <returns>True if the permission is in this rules permissions; otherwise false.</returns>
            public bool HasPermission(PermissionObject permissionObject)
            {
                bool retVal = false;
                // A permission whose parent ID is registered as a top-level entry is granted
                // without needing its own entry.
                if (!string.IsNullOrEmpty(permissionObject.ParentID))
                {
                    retVal = this.parentPermissionMap.Contains(permissionObject.ParentID);
                }
                if (!retVal)
                {
                    retVal = this.permissionsMap.Contains(permissionObject);
                }
                return retVal;
            }
            /// <summary>
            /// Adds the specified <see cref="PermissionObject"/> to this <see cref="RulePermissions"/>.
            /// </summary>
            /// <param name="permissionObject">The <see cref="PermissionObject"/> to add.</param>
            public void AddPermission(PermissionObject permissionObject)
            {
                // Only entries without a parent ID are recorded as parents, keyed by their own ID.
                if (string.IsNullOrEmpty(permissionObject.ParentID))
                {
                    this.parentPermissionMap.Add(permissionObject.ID);
                }
                this.permissionsMap.Add(permissionObject);
            }

            /// <summary>
            /// Removes the specified <see cref="PermissionObject"/> to this <see cref="RulePermissions"/>.
            /// </summary>
            /// <param name="permissionObject">The permission to remove.</param>
            public void RemovePermission(PermissionObject permissionObject)
            {
                if (string.IsNullOrEmpty(permissionObject.ParentID))
                {
                    this.parentPermissionMap.Remove(permissionObject.ID);
                }
                this.permissionsMap.Remove(permissionObject);
            }

            /// <summary>
            /// Gets or sets the permission objects.
            /// </summary>
            /// <value>The permission objects.</value>
            public HashSet<PermissionObject> PermissionObjects
            {
                get
                {
                    return this.permissionsMap;
                }
                set
                {
                    // The parent map is rebuilt from the new set, so no parent of an earlier set
                    // remains.
                    this.permissionsMap = value;
                    this.parentPermissionMap.Clear();
                    foreach (PermissionObject item in this.permissionsMap)
                    {
                        if (string.IsNullOrEmpty(item.ParentID))
                        {
                            this.parentPermissionMap.Add(item.ID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Defines a rule condition for a fax.
        /// </summary>
        public class RuleCondition
        {
            /// <summary>
            /// Matches any single non-digit character; replacing the matches with an empty string
            /// leaves only the digits.
            /// </summary>
            private static Regex _nonDigitRegex = new Regex("[\\D]");
            
            public RuleCondition()
            {
                CompareValues = new List<CompareValue>();
            }

            /// <summary>
            /// The operator for this condition.
            /// </summary>
            /// <remarks>This evaluates left to right</remarks>
            public RuleOperator Operator { get; set; }

            /// <summary>
            /// The fax property to compare against.
            /// </summary>
            public string RightFaxProperty { get; set; }

            /// <summary>
            /// The value to compare to the fax property.
            /// </summary>
            public List<CompareValue> CompareValues { get; set; }

            /// <summary>
            /// Executes this condition against a specific fax.
            /// </summary>
            /// <param name="fax">Specifies the fax to run the condition against.</param>
            /// <returns>True if this condition applies to the specified fax.</returns>
            public bool Execute(IFax fax)
            {
                string faxPropertyValue = fax.GetPropertyValue(this.RightFaxProperty);

                return doesConditionApply(faxPropertyValue);
            }
            
            private bool doesConditionApply(string faxPropertyValue)
            {
                // An empty or missing property value never satisfies any operator, NotEquals
                // included.
                if (string.IsNullOrEmpty(faxPropertyValue)) return false;

                bool conditionPassed = false;

                // The compare values are combined with OR: the first value that passes ends the
                // loop. NotEquals combines them with AND.
                foreach (CompareValue compareValue in this.CompareValues)
                {
                    // Empty compare values are skipped, so a condition whose values are all empty
                    // never passes.
                    if (string.IsNullOrEmpty(compareValue.Value)) continue;

                    long longFaxPropertyValue;
                    bool faxPropertyValueParsed = long.TryParse(faxPropertyValue, out longFaxPropertyValue);
                    long longCompareValue;
                    bool compareValueParsed = long.TryParse(compareValue.Value, out longCompareValue);

                    switch (this.Operator)
                    {
                        case RuleOperator.Contains:
                            conditionPassed = faxPropertyValue.IndexOf(compareValue.Value, StringComparison.OrdinalIgnoreCase) >= 0 ? true : false;
                            break;
                        case RuleOperator.PhoneNumber:
                            // Comparing digits only means "(555) 123-4567" and "555.123.4567" both
                            // become "5551234567" and match.
                            string strippedCompareValue = _nonDigitRegex.Replace(compareValue.Value, string.Empty);
                            string strippedFaxPropValue = _nonDigitRegex.Replace(faxPropertyValue, string.Empty);

                            conditionPassed = string.Compare(strippedFaxPropValue, strippedCompareValue, true) == 0 ? true : false;
                            break;
                        case RuleOperator.LessThan:
                            // The numeric operators fail, rather than fall back to text, when
                            // either side does not parse as a long.
                            if (!faxPropertyValueParsed || !compareValueParsed)
                            {
                                conditionPassed = false;
                            }
                            else
                            {
                                conditionPassed = longFaxPropertyValue < longCompareValue;
                            }
                            break;
                        case RuleOperator.LessThanOrEquals:
                            if (!faxPropertyValueParsed || !compareValueParsed)
                            {
                                conditionPassed = false;
                            }
                            else
                            {
                                conditionPassed = longFaxPropertyValue <= longCompareValue;
                            }
                            break;
                        case RuleOperator.GreaterThan:
                            if (!faxPropertyValueParsed || !compareValueParsed)
                            {
                                conditionPassed = false;
                            }
                            else
                            {
                                conditionPassed = longFaxPropertyValue > longCompareValue;
                            }
                            break;
                        case RuleOperator.GreaterThanOrEquals:
                            if (!faxPropertyValueParsed || !compareValueParsed)
                            {
                                conditionPassed = false;
                            }
                            else
                            {
                                conditionPassed = longFaxPropertyValue >= longCompareValue;
                            }
                            break;
                        case RuleOperator.NotEquals:
                            // NotEquals passes only when the value differs from every compare
                            // value, so the first equal value fails the condition.
                            conditionPassed = string.Compare(faxPropertyValue, compareValue.Value, true) == 0 ? false : true;
                            if (!conditionPassed) return false;
                            continue;
                        case RuleOperator.Equals:
                        // Any unlisted operator value is treated as a case-insensitive equality
                        // check.
                        default:
                            conditionPassed = string.Compare(faxPropertyValue, compareValue.Value, true) == 0 ? true : false;
                            break;
                    }
                    
                    if (conditionPassed) break;
                }

                return conditionPassed;
            }

            /// <summary>
            /// Defines values to compare in this condition.
            /// </summary>
            public class CompareValue
            {
                public CompareValue()
                {
                    this.Value = string.Empty;
                }
                public CompareValue(string value)
                {
                    this.Value = value;
                }
                /// <summary>
                /// The value to compare with.
                /// </summary>
                public string Value { get; set; }
            }

            /// <summary>
            /// The operator to use when evaluating this rule.
            /// </summary>
            public enum RuleOperator
            {
                /// <summary>
                /// An equivalence check "Fax.Property = Value"
                /// </summary>
                Equals,
                /// <summary>
                /// A contains check "FaxValue.contains(Value) = true"
                /// </summary>
                Contains,
                /// <summary>
                /// An equivalence check with all non-digit characters removed.
                /// </summary>
                PhoneNumber,
                /// <summary>
                /// A less than check: Fax.Property &lt; Value
                /// </summary>
                LessThan,
                /// <summary>
                /// A greater than check: Fax.Property &gt; Value
                /// </summary>
                GreaterThan,
                /// <summary>
                /// A less than or equals check: Fax.Property &lt;= Value
                /// </summary>
                LessThanOrEquals,
                /// <summary>
                /// A greater than or equals check: Fax.Property &gt;= Value
                /// </summary>
                GreaterThanOrEquals,
                /// <summary>
                /// A does not equal to check "Fax.Property != Value"
                /// </summary>
                NotEquals
            }
        }

        /// <summary>
        /// The archival settings for the rule.
        /// </summary>
        public class ArchivalSettings
        {
            /// <summary>
            /// The document type that matched faxes will be archived with.
            /// </summary>
            public long ArchiveDocumentTypeID { get; set; }
            /// <summary>
            /// The property signifying that matched faxes should go through the scan queue.
            /// </summary>
            public OnBaseScanQueue ScanQueue { get; set; }
            /// <summary>
            /// The document type that matched faxes will create an attachment of when configured.
            /// </summary>
            public long FaxXMLDocumentTypeID { get; set; }
            /// <summary>
            /// Defines the mappings of faxes to keywords for archival.
            /// </summary>
            public List<KeywordMapping> KeywordMappings { get; set; }
            /// <summary>
            /// Contains a keyword mapping settings for its respective archival.
            /// </summary>
            public class KeywordMapping
            {
                /// <summary>
                /// Defines the type of data for this keyword.
                /// </summary>
                public PropertyType Type { get; set; }
                /// <summary>
                /// A fax property if this keyword mapping is a <see cref="FaxRule.ArchivalSettings.KeywordMapping.PropertyType.FaxProperty"/>.
                /// </summary>
                public string FaxProperty { get; set; }
                /// <summary>
                /// The keyword record id for this keyword mapping.
                /// </summary>
                public long RecordID { get; set; }
                /// <summary>
                /// A keyword ID to map this type to.
                /// </summary>
                public long ID { get; set; }
                
                /// <summary>
                /// Describes where a keyword mapping takes its value from.
                /// </summary>
                public enum PropertyType
                {
                    /// <summary>
                    /// An unspecified value type.
                    /// </summary>
                    Unknown,
                    /// <summary>
                    /// Uses a fax property to populate the keyword on matched fax archival.
                    /// </summary>
                    FaxProperty,
                    /// <summary>
                    /// Uses a static value to populate the keyword on matched fax archival.
                    /// </summary>
                    Static
                }
            }
            /// <summary>
            /// The values for the archival settings scan queues.
            /// </summary>
            public class OnBaseScanQueue
            {
                /// <summary>
                /// The scan queue ID to archive matched faxes with.
                /// </summary>
                public long ID { get; set; }
                /// <summary>
                /// The value of the status to mark as when archiving this fax
                /// if the status does not = 0, it will be marked with the status.
                /// </summary>
                public long InitialStatus { get; set; }
                /// <summary>
                /// Indicates if the user wants to add all documents to a separate batch.
                /// </summary>
                public bool AddDocumentsToSeparateBatches { get; set; }
                /// <summary>
                /// The value that indicates if a transition batch type should be used.
                /// This is true if the status is anything except the Empty option.
                /// </summary>
                public bool TransitionBatch { get { return !(this.InitialStatus == 0); } }
            }
        }
    }
}
