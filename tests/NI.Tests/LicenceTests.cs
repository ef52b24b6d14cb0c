/*
 * Tests the licence model and the licence cache. A RunLicence holds a soft-dog id and password
 * plus one entry per system, each with an expiry date and a corporate maximum number. The tests
 * check lookups, expiry, round trips through bytes and through encrypted text, and the rejection
 * of malformed or altered input. A caller-defined buffer stores the written text in a static
 * field, so the tests can inspect it and corrupt it directly.
 */
using System;
using System.Text;
using LORDELIX;
using LORDELIX.Licence;
using LORDELIX.Reflection;
using Xunit;

namespace NI.Tests
{
    /// <summary>
    /// 调用者自己的许可证缓存介质：保存在内存中。
    /// </summary>
    [CodeHistory("2026-12-13", "开发者")]
    public class MemoryLicenceBuffer : LicenceBuffer
    {
        /// <summary>
        /// Static, so it is shared by every buffer instance and survives between tests; the buffer
        /// test resets it before relying on it.
        /// </summary>
        public static string Stored = "";

        protected override void Write(string str)
        {
            Stored = str;
        }

        protected override string Read()
        {
            return Stored;
        }
    }

    /// <summary>
    /// 运行许可及许可证缓存。
    /// </summary>
    [CodeHistory("2026-12-13", "开发者")]
    public class LicenceTests
    {
        public LicenceTests()
        {
            // Unlocking here means every test starts from an unlocked assembly, whatever state an
            // earlier test left the process-wide lock in.
            AssemblyWork.UnLock(false);
        }

        private static RunLicence CreateLicence()
        {
            RunLicence licence = new RunLicence();
            licence.SetSoftDogInfo("DOG-1", "pass");
            // A dated entry with a limit, alongside an undated entry with a limit of zero, covers
            // both expiry paths in the assertions below.
            licence.AddSystemLicence("财务", new DateTime(2099, 1, 1), 5);
            licence.AddSystemLicence("人事", OSMethod.EmptyDateTime, 0);
            return licence;
        }

        [Fact]
        public void RunLicenceValidatesSystemsAndLives()
        {
            RunLicence licence = CreateLicence();
            Assert.True(licence.IsValidSoftDogId("DOG-1"));
            Assert.False(licence.IsValidSoftDogId("DOG-2"));
            Assert.Equal(new[] { "财务", "人事" }, licence.GetLicenceSystemIds());
            Assert.True(licence.Validate(new[] { "财务", "人事" }));
            Assert.False(licence.Validate(new[] { "财务", "库存" }));
            // An empty list of systems does not validate, so Validate needs at least one licensed
            // system and not just the absence of failures.
            Assert.False(licence.Validate(new string[0]));
            Assert.Equal(new DateTime(2099, 1, 1), licence.GetUsefulLife("财务"));
            Assert.True(OSMethod.IsEmptyDateTime(licence.GetUsefulLife("人事")));
            Assert.True(licence.IsUsefulLife("人事"));
            Assert.Equal(5, licence.GetCorpMaxNum("财务"));
            Assert.Equal(0, licence.GetCorpMaxNum("人事"));
            Assert.Equal("没有相应的许可信息！", Assert.Throws<SoftException>(() => licence.GetCorpMaxNum("库存")).Message);
            // Unknown systems throw from GetCorpMaxNum and GetUsefulLife, while IsUsefulLife below
            // returns false for them instead.
            Assert.Throws<SoftException>(() => licence.GetUsefulLife("库存"));

            licence.AddSystemLicence("旧系统", new DateTime(2001, 1, 1), 1);
            // A past expiry makes the entry unusable, and one expired system is enough to make the
            // whole Validate call fail.
            Assert.False(licence.IsUsefulLife("旧系统"));
            Assert.False(licence.Validate(new[] { "财务", "旧系统" }));
            Assert.False(licence.IsUsefulLife("库存"));

            Assert.Contains("<正式许可>", licence.ToString());
            // The explanation packs each entry as the system id, then its expiry as yyyyMMdd, then
            // the corporate maximum, with no separators.
            Assert.Contains("财务209901015", licence.GetLicenceExplanation());
            // Switching to the test soft-dog id alone changes the ToString marker from a formal
            // licence to a trial licence.
            licence.SetSoftDogInfo(RunLicence.TestVersionSoftDogId, "");
            Assert.Contains("<试用许可>", licence.ToString());
            licence.ClearSystemLicence();
            Assert.Empty(licence.GetLicenceSystemIds());
        }

        [Fact]
        public void RunLicenceRoundTripsAndRefusesIllegalText()
        {
            RunLicence licence = CreateLicence();
            RunLicence copy = new RunLicence();
            copy.SetLicence(licence.GetBytes());
            Assert.Equal("DOG-1", copy.SoftDogId);
            Assert.Equal(licence.GetBytes(), copy.GetBytes());

            string encrypted = licence.GetEncryptString();
            // The encrypted form does not carry the soft-dog id as readable text.
            Assert.DoesNotContain("DOG", encrypted);
            RunLicence decrypted = new RunLicence();
            decrypted.SetEncryptString(encrypted);
            Assert.Equal(licence.GetBytes(), decrypted.GetBytes());

            Assert.Equal("非法的许可信息！", Assert.Throws<SoftException>(() => copy.SetLicence(Encoding.Default.GetBytes("DOG,pass,财务,1"))).Message);
            // The rejected bytes also cleared the entries the copy already held, so a failed
            // SetLicence leaves no licences behind.
            Assert.Empty(copy.GetLicenceSystemIds());
            // Five fields but a non-date where the expiry belongs is also rejected.
            Assert.Throws<SoftException>(() => copy.SetLicence(Encoding.Default.GetBytes("DOG,pass,财务,永久,0")));
            Assert.Equal("非法的许可信息！", Assert.Throws<SoftException>(() => copy.SetEncryptString("zz")).Message);
            // Replaces the last two characters with "01" if they were "00" and with "00"
            // otherwise, so the text always differs from the valid one.
            string tampered = encrypted.Substring(0, encrypted.Length - 2) + (encrypted.EndsWith("00") ? "01" : "00");
            Assert.Throws<SoftException>(() => copy.SetEncryptString(tampered));
        }

        [Fact]
        public void LicenceBufferFromCallerDllWritesAndReadsLicences()
        {
            // The buffer comes from the assembly at the given path, and here that resolves to the
            // caller's own subclass; a second call returns the same instance.
            LicenceBuffer buffer = LicenceBuffer.CreateBuffer(typeof(LicenceTests).Assembly.Location);
            Assert.IsType<MemoryLicenceBuffer>(buffer);
            Assert.Same(buffer, LicenceBuffer.CreateBuffer(typeof(LicenceTests).Assembly.Location));

            MemoryLicenceBuffer.Stored = "";
            Assert.Null(buffer.GetRunLicence());
            // An empty store reads as no licence and the empty write time, not as an error.
            Assert.Equal(OSMethod.EmptyDateTime, buffer.GetLastWriteTime());

            DateTime before = DateTime.Now.AddSeconds(-1);
            buffer.Write(CreateLicence());
            // The first 14 characters hold the write time, and today's date must not appear in
            // them as plain text.
            Assert.DoesNotContain(DateTime.Now.ToString("yyyyMMdd"), MemoryLicenceBuffer.Stored.Substring(0, 14));
            DateTime written = buffer.GetLastWriteTime();
            Assert.InRange(written, before, DateTime.Now);
            Assert.True(buffer.GetRunLicence().Validate(new[] { "财务", "人事" }));

            buffer.Write(null);
            // Writing null keeps only the 14-character time header, and the buffer then reports no
            // licence and an empty write time.
            Assert.Equal(14, MemoryLicenceBuffer.Stored.Length);
            Assert.Null(buffer.GetRunLicence());
            Assert.Equal(OSMethod.EmptyDateTime, buffer.GetLastWriteTime());

            // Text after the header that cannot be parsed as a licence makes GetRunLicence return
            // null instead of throwing.
            MemoryLicenceBuffer.Stored = MemoryLicenceBuffer.Stored + "不是许可";
            Assert.Null(buffer.GetRunLicence());
        }
    }
}
