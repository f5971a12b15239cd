namespace Melnotro.Vcs.SVN.Unicode
{
    /// <summary>
    /// A Subversion URL with its credentials, and the proxy that reaches it.
    /// </summary>
    public class SVNConnectionString
    {
        public string URL { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public SharpSVNProxy SharpSVNProxy { get; } = new SharpSVNProxy();

        public string ExportTo_URL(string relativePath)
        {
            return string.IsNullOrEmpty(relativePath) ? URL : URL.TrimEnd('/') + "/" + relativePath.TrimStart('/');
        }
    }
}
