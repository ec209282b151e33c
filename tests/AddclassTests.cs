/*
 * Drives the addclass console program through Run.Addclass, one command line per string, and
 * checks both the printed text and the IPS.TXT file the program writes. xUnit builds a new
 * instance for each test, so every test gets its own temporary folder. Most runs start with cip
 * and cname, so their assertions begin from empty tables.
 */
using System;
using System.IO;
using Xunit;

namespace Tests
{
    public class AddclassTests
    {
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "addclass-" + Guid.NewGuid().ToString("N"))).FullName;

        [Fact]
        public void BanListsAreClearedFilledAndPrinted()
        {
            // This works without cip because Main clears both tables before it reads the first
            // command.
            Assert.Contains("[bAddBan] IP \"10.0.0.9\" baned.", Run.Addclass(dir, "bip 10.0.0.9 admin 2 spam"));
            string o = Run.Addclass(dir, "cip", "cname", "bip 10.0.0.1 admin 2 spam", "bname bob admin 2 rude", "wip", "wname", "cip", "cname", "wip", "wname");
            Assert.Contains("[bSetNullTable] All elements in BlockIPs set Null.", o);
            Assert.Contains("[bSetNullTable] All elements in BlockNames set Null.", o);
            Assert.Contains("[bAddBan] IP \"10.0.0.1\" baned.", o);
            Assert.Contains("[bAddBan] User \"bob\" baned.", o);
            Assert.Contains("[10.0.0.1] [admin] [", o);
            Assert.Contains("[bob] [admin] [", o);
            // After the second cip and cname, wip and wname print only their headers, so the text
            // after the last row is fixed. Each com< is the prompt that Main prints before reading
            // a line, and the last one is followed by end of input.
            Assert.EndsWith("[rude] \ncom<[bSetNullTable] All elements in BlockIPs set Null.\ncom<[bSetNullTable] All elements in BlockNames set Null.\n"
                + "com<Забаненные IP-адресса:\n[ip-adress] [banby] [baned] [unbaned] [reason]\ncom<Забаненные пользователи:\n[name] [banby] [baned] [unbaned] [reason]\ncom<", o);
        }

        [Fact]
        public void BadBanCommandsAreRefused()
        {
            // Each line triggers one refusal: a repeated address, hours "x" (FormatException), a
            // seven-part reason, a two-part bname, a repeated name, 99999999999 hours, which is
            // above Int32.MaxValue (OverflowException), and 100000000 hours, about 11,400 years,
            // which is past the DateTime range (ArgumentOutOfRangeException).
            string o = Run.Addclass(dir, "cip", "cname", "bip 10.0.0.1 admin 2 spam", "bip 10.0.0.1 admin 2 spam", "bip 10.0.0.2 admin x spam",
                "bip 10.0.0.3 admin 2 too much spam", "bname bob", "bname bob admin 2 rude", "bname bob admin 2 rude", "bip 10.0.0.4 admin 99999999999 spam",
                "bname al admin 100000000 rude", "wip");
            Assert.Contains("[bAddBan] The address is already blocked.", o);
            Assert.Contains("[bAddBan] FormatException. Not baned.", o);
            Assert.Contains("command bip error", o);
            Assert.Contains("command bname error", o);
            Assert.Contains("[bAddBan] The name is already blocked.", o);
            Assert.Contains("[bAddBan] OverflowException. Not baned.", o);
            Assert.Contains("[bAddBan] ArgumentOutOfRangeException. Not baned.", o);
            // Failed conversions leave the row free, so neither refused address shows up in the
            // wip listing.
            Assert.DoesNotContain("[10.0.0.2]", o);
            Assert.DoesNotContain("[10.0.0.3]", o);
        }

        [Fact]
        public void UnbanSaysYesOnceThenNo()
        {
            string o = Run.Addclass(dir, "cip", "cname", "bip 10.0.0.1 admin 2 spam", "bname bob admin 2 rude", "ubip 10.0.0.1", "ubip 10.0.0.1", "uname bob", "uname bob", "wip");
            // The second ubip finds nothing, so bUnBan's own not-blocked message appears before
            // No!.
            Assert.Contains("com<Yes!\ncom<[bUnBan] The address is not blocked.\nNo!", o);
            Assert.Contains("com<Yes!\ncom<[bUnBan] The name is not blocked.\nNo!", o);
            Assert.DoesNotContain("[10.0.0.1]", o);
        }

        [Fact]
        public void SaveReplacesIpsTxt()
        {
            Run.Addclass(dir, "cip", "cname", "bip 10.0.0.1 admin 2 spam", "bip 10.0.0.2 admin 2 flood", "bname bob admin 2 rude", "save");
            string[] rows = File.ReadAllLines(Path.Combine(dir, "IPS.TXT"));
            // Each saved row ends with "\n" and WriteLine then adds another break, so two
            // addresses give four lines, with the second and fourth empty. The name ban is not
            // saved at all.
            Assert.Equal(4, rows.Length);
            Assert.StartsWith("10.0.0.1 admin ", rows[0]);
            Assert.EndsWith(" spam", rows[0]);
            Assert.StartsWith("10.0.0.2 admin ", rows[2]);

            string o = Run.Addclass(dir, "cip", "cname", "save");
            Assert.Contains("[bSaveToFile] The IP blocked list is saved.", o);
            // The file is deleted before writing, and with no rows in use the new file stays
            // empty.
            Assert.Equal("", File.ReadAllText(Path.Combine(dir, "IPS.TXT")));
        }

        [Fact]
        public void AutoUnbanLiftsOnlyEndedBans()
        {
            // A ban of -1 hours ends before now, so aub lifts it, while the 2-hour bans stay in
            // the listings.
            string o = Run.Addclass(dir, "cip", "cname", "bip 10.0.0.1 admin -1 spam", "bip 10.0.0.2 admin 2 spam", "bname bob admin -1 rude", "bname al admin 2 rude", "aub", "wip", "wname");
            Assert.Contains("[bAutoUnBan] Auto unblock for \"10.0.0.1\".", o);
            Assert.Contains("[bAutoUnBan] Automatically unblocked 1 addresses.", o);
            Assert.Contains("[bAutoUnBan] Auto unblock for \"bob\".", o);
            Assert.Contains("[bAutoUnBan] Automatically unblocked 1 names.", o);
            Assert.DoesNotContain("[10.0.0.1]", o);
            Assert.DoesNotContain("[bob]", o);
            Assert.Contains("[10.0.0.2] [admin]", o);
            Assert.Contains("[al] [admin]", o);
        }
    }
}
