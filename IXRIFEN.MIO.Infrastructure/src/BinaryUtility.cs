using System;
using System.Collections;
using System.Linq;

namespace IXRIFEN.MIO.Infrastructure
{
    /// <summary>
    /// Binary Utility class
    /// </summary>
    public class BinaryUtility
    {
        /// <summary>
        /// Binary conversion of ip address string
        /// </summary>
        /// <param name="input">string of binary</param>
        /// <returns>binary string</returns>
        public static string AddressToBinaryString(string input)
        {
            return string.Join(".",
                  input.Split('.').Select(x => (Convert.ToString(int.Parse(x), 2).PadLeft(8, '0')))
                                                                  .ToArray()).Replace(".", string.Empty);
        }

        /// <summary>
        /// Convert string to IntArray
        /// </summary>
        /// <param name="input">Input String</param>
        /// <returns>Integer Array</returns>
        public static int[] StringToIntArray(string input)
        {
            // This produces the same 32-digit form as AddressToBinaryString, then turns each digit
            // into a 0 or 1 int.
            input = string.Join(".",
                  input.Split('.').Select(x => (Convert.ToString(int.Parse(x), 2).PadLeft(8, '0'))).ToArray()).Replace(@".", string.Empty);
            int[] byteArray = new int[input.Length];

            for (int i = 0; i < input.Length; i++)
            {
                byteArray[i] = Convert.ToInt16(input[i].ToString());
            }

            return byteArray;
        }

        /// <summary>
        /// Convert BitArray into ByteArray
        /// </summary>
        /// <param name="bits">BitArray</param>
        /// <returns>ByteArray</returns>
        public static byte[] BitArrayToByteArray(BitArray bits)
        {
            // The length is rounded up to whole bytes, e.g. 33 bits need 5 bytes.
            byte[] ret = new byte[((bits.Length - 1) / 8) + 1];
            bits.CopyTo(ret, 0);
            return ret;
        }

        /// <summary>
        /// Check whether the dfault Gateway is on the same network segment that is defined by the IP address and subnet mask.
        /// </summary>
        /// <param name="iPAddress">IP Address</param>
        /// <param name="defaultGateway"> Default Gateway</param>
        /// <param name="subnetMask">Subnet Mask</param>
        /// <returns>True if both are on the same network segment</returns>
        public static bool IsNetworkAddressSame(string iPAddress, string defaultGateway, string subnetMask)
        {

            bool result = true;

            BitArray gatewayBits;
            BitArray maskedGatewayBits = null;
            // BitArray(int[]) takes 32 bits from each int, so the 32 ints of 0 or 1 give 1024
            // bits; only the lowest bit of each block of 32 holds the address bit.
            BitArray ipAddressBits = new BitArray(StringToIntArray(iPAddress));

            gatewayBits = new BitArray(StringToIntArray(defaultGateway));

            //subnet mask to  bitarray
            BitArray subnetMaskBits = new BitArray(StringToIntArray(subnetMask));

            //perform bitwise AND operation
            BitArray maskedIpAddressBits = ipAddressBits.And(subnetMaskBits);

            // BitArray.And changes the array it is called on, so gatewayBits is overwritten
            // with the masked gateway.
            maskedGatewayBits = gatewayBits.And(subnetMaskBits);

            // Convert Bitarray into ByteArray
            byte[] ipNetworkBytes = BitArrayToByteArray(maskedIpAddressBits);
            byte[] gatewayNetworkBytes = BitArrayToByteArray(maskedGatewayBits);
            // All bytes are compared instead of stopping at the first difference; the result is
            // the same either way.
            for (int i = 0; i < ipNetworkBytes.Length; i++)
            {
                if (ipNetworkBytes[i] != gatewayNetworkBytes[i])
                {
                    result = false;
                }
            }

            return result;
        }
    }
}
