using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Updater;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 更新確認（UpdateController）: 127.0.0.1 の更新サーバー（Tests.dll.config の update）に対して動かす
    /// </summary>
    public class UpdaterTests : IDisposable
    {
        private readonly HttpListener server = new HttpListener();
        /// <summary>
        /// Maps request paths to bodies; unpublished paths get 404.
        /// </summary>
        private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

        // setup.exe の代わりに、起動を確かめられる nextcloud の代役を配る
        private readonly byte[] setup = File.ReadAllBytes(Path.Combine(Desktop.Bin, "nextcloud.exe"));

        public UpdaterTests()
        {
            server.Prefixes.Add("http://127.0.0.1:18080/");
            server.Start();
            // Background thread, so a blocked GetContext cannot keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            server.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = server.GetContext();
                }
                catch
                {
                    // Close, from Dispose or a test, makes GetContext throw, which ends the loop.
                    return;
                }
                byte[] body;
                if (files.TryGetValue(context.Request.Url.AbsolutePath, out body))
                    context.Response.OutputStream.Write(body, 0, body.Length);
                else
                    context.Response.StatusCode = 404;
                context.Response.Close();
            }
        }

        private void Publish(int version, string hash)
        {
            files["/update.xml"] = Encoding.UTF8.GetBytes(string.Format("<update><version>{0}</version><file>{1}</file></update>", version, hash));
            files["/setup.exe"] = setup;
        }

        private string SetupHash()
        {
            // Lower-case hex of the SHA-1, 40 characters without dashes, in the form the manifest
            // carries it.
            return BitConverter.ToString(SHA1.Create().ComputeHash(setup)).Replace("-", "").ToLower();
        }

        [Fact]
        public void NewerVersion_DownloadsSetupAndStartsItWithU()
        {
            Publish(Const.VERSION + 1, SetupHash());
            var controller = new UpdateController();

            Assert.True(controller.UpdateCheck());
            Assert.True(controller.UpdateExec());
            // The download is started from britevan/279Cloud with /u; finding that process proves
            // the launch and lets the test kill it.
            Desktop.Kill(Desktop.WaitProcess("britevan/279Cloud/setup.exe /u"));
        }

        [Fact]
        public void WrongHash_UpdateExecRefuses()
        {
            // A hash that differs from the served file's SHA-1 lets the check succeed but makes
            // UpdateExec refuse.
            Publish(Const.VERSION + 1, new string('0', 40));
            var controller = new UpdateController();

            Assert.True(controller.UpdateCheck());
            Assert.False(controller.UpdateExec());
        }

        [Fact]
        public void SameVersion_NoUpdate()
        {
            Publish(Const.VERSION, SetupHash());

            // An equal version is not an update.
            Assert.False(new UpdateController().UpdateCheck());
        }

        [Fact]
        public void NoServer_NoUpdate()
        {
            // Closing the listener first makes the request fail, which counts as no update.
            server.Close();

            Assert.False(new UpdateController().UpdateCheck());
        }
    }
}
