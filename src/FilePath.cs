namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// A file path shown in the property grid and picked with PccPcltaFileNameEditor.
    /// </summary>
    internal class FilePath
    {
        public FilePath(string path)
        {
            Path = path ?? "";
        }

        public string Path { get; private set; }

        /// <summary>
        /// The grid shows the path itself.
        /// </summary>
        public override string ToString()
        {
            return Path;
        }
    }
}
