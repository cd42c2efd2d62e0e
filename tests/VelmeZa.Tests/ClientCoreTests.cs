/*
 * Tests SoftLoad and SoftUpdateXml against a local API stub. Load writes a JSON body to a temp
 * file, starts the stub serving that file and points SoftLoad at the stub's port. It then runs the
 * given checks before the stub is stopped.
 */
using System;
using System.IO;
using GARTALIN.Client.Core.Business;
using GARTALIN.Client.Core.Empower;
using Xunit;

namespace VelmeZa.Tests
{
    public class ClientCoreTests
    {
        /// <summary>
        /// Soft and Update are object members without surrounding braces, so Load can join them
        /// with a comma inside a single JSON object.
        /// </summary>
        private const string Soft = "\"SoftAttributeData\":{\"SAID\":7,\"SoftName\":\"VelmeZa\",\"SoftNewVersion\":\"3.1\",\"SoftTitle\":\"明振脚本浏览器\",\"CreateTime\":\"2026-01-02T03:04:05\",\"OfficialUrl\":\"https://www.velmeza.example\"}";
        private const string Update = "\"UpdateData\":{\"PackDownUrl\":\"https://www.velmeza.example/3.1.zip\",\"UpdateTitle\":\"3.1\",\"UpdateVersion\":\"3.1\",\"UpdateMode\":1,\"UnzipPath\":\"Update\",\"CompleteRun\":\"VelmeZa.exe\",\"CompleteIsDeletePack\":true,\"PackName\":\"3.1.zip\",\"AbnormalOpenUrl\":\"https://www.velmeza.example\",\"IsMustUpdate\":false,\"UpdateMsg\":\"新版本3.1\"}";

        private static SoftLoad Load(string json, Action<SoftLoad> check)
        {
            string data = Path.GetTempFileName();
            File.WriteAllText(data, "{" + json + "}");
            // The check runs inside the using blocks because the stub and the assembly stream are
            // disposed when they end; the returned SoftLoad outlives both.
            using (Stub api = new Stub("webapi.py", data))
            using (FileStream fs = File.OpenRead(typeof(SoftLoad).Assembly.Location))
            {
                SoftLoad load = new SoftLoad(new CoreDat { ApiUrl = "http://127.0.0.1:" + api.Port }, fs);
                check(load);
                return load;
            }
        }

        [Fact]
        public void SoftLoadReadsTheSoftAttributesFromTheApi()
        {
            Load(Soft, load =>
            {
                Assert.Equal(7, load.SoftAttributeModel.SAID);
                Assert.Equal("3.1", load.SoftAttributeModel.SoftNewVersion);
                Assert.Equal("明振脚本浏览器", load.SoftAttributeModel.SoftTitle);
                Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), load.SoftAttributeModel.CreateTime);
            });
        }

        [Fact]
        public void LoadUpdateWithoutAnUpdateOrForTheCancelledVersionCallsNothing()
        {
            // Both callbacks throw, so any call to them fails the test, not only a true result.
            Action<SoftUpdateXmlModel> confirm = m => throw new Exception("confirmed");
            Action<string> cancel = v => throw new Exception("cancelled");
            Load(Soft, load => Assert.False(load.LoadUpdate(null, confirm, cancel)));
            // Here an update is offered, but its version, 3.1, equals the cancelled version, so
            // LoadUpdate returns false.
            Load(Soft + "," + Update, load => Assert.False(load.LoadUpdate("3.1", confirm, cancel)));
        }

        [Fact]
        public void SoftLoadLetsAFailedRequestThrough()
        {
            // Port 1 on loopback refuses the connection. The WebException comes out of the
            // constructor, even though the stream passed is null.
            Assert.ThrowsAny<System.Net.WebException>(() => new SoftLoad(new CoreDat { ApiUrl = "http://127.0.0.1:1" }, null));
        }

        [Fact]
        public void SoftUpdateXmlWritesUpdatesAndReadsTheUpdateFile()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            SoftUpdateXml xml = new SoftUpdateXml();
            SoftUpdateXmlModel model = new SoftUpdateXmlModel { PackDownUrl = "a", UpdateTitle = "t", UpdateVersion = "3.1", UpdateState = "NONE", UpdateMode = 2, UnzipPath = "u", CompleteRun = "r", CompleteIsDeletePack = true, PackName = "p", AbnormalOpenUrl = "o" };
            // Writing twice checks that SetUpdateXml replaces an existing file's values;
            // SetUpdateState then changes only the state.
            xml.SetUpdateXml(file, model);
            model.UpdateVersion = "3.2";
            xml.SetUpdateXml(file, model);
            xml.SetUpdateState(file, "DOWNLOADED");
            SoftUpdateXmlModel read = xml.LoadXmlFile(file);
            Assert.Equal("3.2", read.UpdateVersion);
            Assert.Equal("DOWNLOADED", read.UpdateState);
            Assert.Equal(2, read.UpdateMode);
            Assert.True(read.CompleteIsDeletePack);
            // A file that is not XML makes LoadXmlFile return null rather than throw.
            File.WriteAllText(file, "not xml");
            Assert.Null(xml.LoadXmlFile(file));
        }
    }
}
