/*
 * Returns a 64-character lowercase hex string built from 32 cryptographically random bytes.
 */
using System;
using System.Linq;
using System.Security.Cryptography;

namespace Miner.Utils
{
    class RandomUtil
    {
        public static string RandomSha256()
        {
            var nums = new byte[32];
            using (var prng = new RNGCryptoServiceProvider())
            {
                prng.GetBytes(nums);
                // The x2 format pads each byte to two digits, so 10 becomes 0a.
                var hexadecimal = string.Join("", nums.ToList().Select(x => String.Format("{0:x2}", x)));
                return hexadecimal;
            }
        }
    }
}
