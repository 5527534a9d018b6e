/*
 * Formats packed integer network addresses as text, reading the most significant byte first. An
 * IPv4 address in a uint becomes dotted decimal, and a MAC address in the low 48 bits of a ulong
 * becomes six dash-separated lowercase hex pairs.
 */
using System.Linq;
using System.Text;

namespace frontend_wpf
{
    class Utils
    {
        static public string formatIpv4Addr(uint addr)
        {
            StringBuilder buf = new StringBuilder();
            // Each byte is masked and then shifted down to 0–255, so 0xC0A80001 gives 192.168.0.1.
            buf.Append((addr & 0xFF000000) >> 24).Append('.');
            buf.Append((addr & 0x00FF0000) >> 16).Append('.');
            buf.Append((addr & 0x0000FF00) >> 8).Append('.');
            buf.Append((addr & 0x000000FF));
            return buf.ToString();
        }

        static public string formatMacAddr(ulong addr)
        {
            char[] hex = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f' };
            StringBuilder buf = new StringBuilder();
            // Only bits 0–47 are read, and anything above them is dropped by the masks, so
            // 0x0011223344AB gives 00-11-22-33-44-ab.
            byte octet = (byte)((addr & 0xFF0000000000) >> 40);
            // The high nibble and then the low nibble index the table, so every octet gives two
            // digits, keeping leading zeros such as 0x0A as 0a.
            buf.Append(hex[(octet >> 4) & 0x0F]).Append(hex[octet & 0x0F]).Append('-');
            octet = (byte)((addr & 0x00FF00000000) >> 32);
            buf.Append(hex[(octet >> 4) & 0x0F]).Append(hex[octet & 0x0F]).Append('-');
            octet = (byte)((addr & 0x0000FF000000) >> 24);
            buf.Append(hex[(octet >> 4) & 0x0F]).Append(hex[octet & 0x0F]).Append('-');
            octet = (byte)((addr & 0x000000FF0000) >> 16);
            buf.Append(hex[(octet >> 4) & 0x0F]).Append(hex[octet & 0x0F]).Append('-');
            octet = (byte)((addr & 0x00000000FF00) >> 8);
            buf.Append(hex[(octet >> 4) & 0x0F]).Append(hex[octet & 0x0F]).Append('-');
            octet = (byte)(addr & 0x0000000000FF);
            buf.Append(hex[(octet >> 4) & 0x0F]).Append(hex[octet & 0x0F]);
            return buf.ToString();
        }

    }
}
