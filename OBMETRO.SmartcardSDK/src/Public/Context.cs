namespace OBMETRO.SmartcardSDK.Public
{
    /// <summary>
    /// Represents configuration parameters that influence the behavior of the SDK.
    /// </summary>
    public class Context
    {
        private readonly string _FilePath;


        public Context(string filePath)
        {
            _FilePath = filePath;
        }

        /// <summary>
        /// Gets the file path of the offline SQLite database used to store card image and schema data.  This is the value
        /// that was specified in the <see cref="Context(string)"/> constructor.
        /// </summary>
        /// <value>The file path of the offline SQLite database.</value>
        public string FilePath { get { return _FilePath; } }
    }
}
