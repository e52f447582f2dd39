// Stand-in for Microsoft.AppCenter: one install id per install, kept in a file under the user's data folder.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static Task<Guid?> GetInstallIdAsync()
        {
            var arquivo = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Microsoft.AppCenter", "install-id");
            if (!File.Exists(arquivo))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(arquivo));
                File.WriteAllText(arquivo, Guid.NewGuid().ToString());
            }
            return Task.FromResult<Guid?>(Guid.Parse(File.ReadAllText(arquivo)));
        }
    }
}
