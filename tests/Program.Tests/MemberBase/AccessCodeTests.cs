using System;
using System.Security.Cryptography;
using System.Text;

using Member.Base.ViewModels.Views;
using OtpNet;
using Xunit;

namespace Program.Tests.MemberBase
{
    /// <summary>
    /// The club-access QR code of GenerateQRCodePage: a time-based one-time code (RFC 6238) per
    /// linked client, from the club's secret and the client's id, placed in the client's pattern.
    /// </summary>
    public class AccessCodeTests
    {
        private const string ClubSecret = "JBSWY3DPEHPK3PXP";

        /// <summary>
        /// RFC 6238 with HMAC-SHA1 and 6 digits, written out here to check the app's codes.
        /// </summary>
        private static string Code(byte[] key, DateTime utc, int step)
        {
            var counter = (long)Math.Floor((utc - DateTime.UnixEpoch).TotalSeconds / step);
            var message = BitConverter.GetBytes(counter);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(message);
            }

            var hash = new HMACSHA1(key).ComputeHash(message);
            var offset = hash[hash.Length - 1] & 0x0f;
            var binary = ((hash[offset] & 0x7f) << 24) | (hash[offset + 1] << 16) | (hash[offset + 2] << 8) | hash[offset + 3];
            return (binary % 1000000).ToString("D6");
        }

        [Fact]
        public void The_reference_code_matches_the_RFC_example()
        {
            Assert.Equal("287082", Code(Encoding.ASCII.GetBytes("12345678901234567890"), DateTime.UnixEpoch.AddSeconds(59), 30));
        }

        [Fact]
        public void A_client_code_comes_from_the_club_secret_and_the_zero_padded_id()
        {
            var client = new ItemQrCodeViewModel { Id = 42, QrCodePattern = "42-{0}" };

            var before = DateTime.UtcNow;
            client.CreateTotp(ClubSecret, 30);
            client.GenerateQrString();
            var after = DateTime.UtcNow;

            // "0000000042" in base32 follows the club secret before both are decoded as one key.
            var key = Base32Encoding.ToBytes(ClubSecret + Base32Encoding.ToString(Encoding.ASCII.GetBytes("0000000042")));
            Assert.Contains(client.QrCodeString, new[] { "42-" + Code(key, before, 30), "42-" + Code(key, after, 30) });
        }

        [Fact]
        public void The_member_and_a_linked_client_get_different_keys_and_the_code_follows_the_step()
        {
            var member = new ItemQrCodeViewModel { Id = 7, QrCodePattern = "K0123456789abcdef{0}" };
            var linked = new ItemQrCodeViewModel { Id = 8, QrCodePattern = "8-{0}" };
            member.CreateTotp(ClubSecret, 30);
            linked.CreateTotp(ClubSecret, 30);

            var time = new DateTime(2026, 1, 1, 12, 0, 10, DateTimeKind.Utc);
            var memberKey = Base32Encoding.ToBytes(ClubSecret + Base32Encoding.ToString(Encoding.ASCII.GetBytes("0000000007")));
            var linkedKey = Base32Encoding.ToBytes(ClubSecret + Base32Encoding.ToString(Encoding.ASCII.GetBytes("0000000008")));

            Assert.Equal(Code(memberKey, time, 30), member.TotpNet.ComputeTotp(time));
            Assert.Equal(Code(linkedKey, time, 30), linked.TotpNet.ComputeTotp(time));
            Assert.NotEqual(Convert.ToBase64String(memberKey), Convert.ToBase64String(linkedKey));
            // Within one 30-second step the code stays, the next step brings a new one.
            Assert.Equal(member.TotpNet.ComputeTotp(time), member.TotpNet.ComputeTotp(time.AddSeconds(15)));
            Assert.Equal(Code(memberKey, time.AddSeconds(30), 30), member.TotpNet.ComputeTotp(time.AddSeconds(30)));

            member.GenerateQrString();
            Assert.Matches("^K0123456789abcdef[0-9]{6}$", member.QrCodeString);
        }
    }
}
