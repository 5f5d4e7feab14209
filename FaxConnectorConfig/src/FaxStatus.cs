namespace FaxConnectorConfig
{
    /// <summary>
    /// int id, string status
    /// </summary>
    public class FaxStatus
    {
        /// <summary>
        /// An encapsulated set of fax status values
        /// </summary>
        /// <param name="id">internal id of status</param>
        /// <param name="name">English string name</param>
        public FaxStatus(int id, string name)
        {
            // Pairs a numeric status id with its English name. Both properties stay settable, so
            // the pair can change after construction.
            this.Id = id;
            this.Name = name;
        }

        /// <summary>
        /// property to get and set Id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// property to get and set Name
        /// </summary>
        public string Name { get; set; }
    }
}
