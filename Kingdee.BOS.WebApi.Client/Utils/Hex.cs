/*
 * Formats bytes as hex with no separators, two digits per byte, in lowercase unless toLowerCase is
 * false.
 */
using System;

namespace Kingdee.BOS.WebApi.Client.Utils
{
    public static class Hex
    {
        public static string ToHexString(byte[] data, bool toLowerCase = true)
        {
            var hex = BitConverter.ToString(data).Replace("-", string.Empty);
            if (!toLowerCase)
            {
                return hex.ToUpperInvariant();
            }

            return hex.ToLowerInvariant();
        }
    }
}
