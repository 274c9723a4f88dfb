/*
 * Packs distribution settings into short marker strings and unpacks them. Bounds, shift and static
 * values become '@' plus a type letter, followed by doubles written as 16 characters each; a name
 * is wrapped as "@n<@name@>". The eight bytes of each double, in BitConverter order, are split
 * into the low nibble and then the high nibble, and each nibble is OR'd with 0x40, so every
 * character falls between '@' and 'O'. The encoders end their buffer with a NUL character that
 * stays in the returned string, but the decoders require only the length without it.
 */
using System;
using System.Text;

namespace CyvaTra
{
    public static class CEncodeBoundsAndShift
    {
        /// <summary>
        /// Sizes include the trailing NUL: a double takes 16 characters plus 1. Bounds take 3
        /// header characters, two doubles and the NUL (36); shift and static take 2 header
        /// characters, one double and the NUL (19).
        /// </summary>
        static int DBL_BUF_BUFSIZE = 17;
        static int BOUNDSTOSTR_BUFSIZE = 36;
        static int SHIFTTOSTR_BUFSIZE = 19;
        private static void encode_dbl_to_str(double dbval, out string str)
        {
            char[] s = new char[DBL_BUF_BUFSIZE];
            byte[] bits = BitConverter.GetBytes(dbval);
            for (int i = 0; i < 8; i++)
            {
                // Example: byte 0x3F becomes 'O' (0x40|0xF) and then 'C' (0x40|0x3).
                s[i * 2] = (char)(0x40 | (int)bits[i] & 0x000F);
                s[i * 2 + 1] = (char)(0x40 | ((int)(bits[i] & 0x00F0) >> 4));
            }
            s[16] = '\0';
            str = new string(s);
        }

        private static void encode_dbl_to_str(double dbval, char[] s, int Start)
        {
            byte[] bits = BitConverter.GetBytes(dbval);
            for (int i = 0; i < 8; i++)
            {
                s[Start + i * 2] = (char)(0x40 | (int)bits[i] & 0x000F);
                s[Start + i * 2 + 1] = (char)(0x40 | ((int)(bits[i] & 0x00F0) >> 4));
            }
            s[Start + 16] = '\0';
        }
        /// <summary>
        /// Reverses the nibble split by keeping only the low four bits of each character, which
        /// drops the 0x40 marker; it needs 16 characters from Start. Example: 'O' then 'C' rebuilds
        /// 0x3F.
        /// </summary>
        private static bool decode_double_from_str(out double dbval, string s, int Start = 0)
        {
            dbval = 0.0;
            if (s.Length < Start + DBL_BUF_BUFSIZE - 1)
                return false;
            byte[] bits = new byte[8];
            for (int i = 0; i < 8; i++)
            {
                bits[i] = (byte)s[Start +  i * 2];
                bits[i] &= 0x0F;
                bits[i] |= (byte)((((byte)s[Start + i * 2 + 1]) & 0x0F) << 4);
            }
            try
            {
                dbval = BitConverter.ToDouble(bits, 0);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fills a missing double's 16 characters with '_'; decode_bounds never reads them because
        /// the matching flag bit is clear.
        /// </summary>
        private static void nan_to_str(char[] s, int Start)
        {
            for (int i = 0; i < DBL_BUF_BUFSIZE - 1; i++)
                s[Start + i] = '_';
        }

        public static void encode_bounds(bool isXBounds, double pmin, double pmax, out string str)
        {
            char[] s = new char[BOUNDSTOSTR_BUFSIZE];
            s[0] = '@';
            s[1] = isXBounds ? 'x' : 'p';
            // The third character is 0x40 plus 1 when pmin is present and plus 2 when pmax is
            // present: both present gives 'C', min only 'A', max only 'B' and neither '@'.
            s[2] = (char)(0x40 | (Convert.ToByte(!double.IsNaN(pmin)) | Convert.ToByte(!double.IsNaN(pmax)) << 1));
            if (!double.IsNaN(pmin))
            {
                encode_dbl_to_str(pmin, s, 3);
            }
            else nan_to_str(s, 3);
            if (!double.IsNaN(pmax))
            {
                encode_dbl_to_str(pmax, s, 19);
            }
            else nan_to_str(s, 19);
            s[35] = '\0';
            str = new string(s);
        }

        /// <summary>
        /// The header sits at positions 0 to 2, min at 3 to 18 and max at 19 to 34. A limit whose
        /// flag bit is clear comes back as NaN.
        /// </summary>
        public static bool decode_bounds(out bool isXBounds, out double dbMin, out double dbMax, string s)
        {
            isXBounds = false;
            dbMin = double.NaN;
            dbMax = double.NaN;
            if (s.Length < BOUNDSTOSTR_BUFSIZE - 1)
                return false;
            if (s[0] != '@')
                return false;
            switch (s[1])
            {
                case 'x': isXBounds = true; break;
                case 'p': isXBounds = false; break;
                default: return false;
            }     
            if ((s[2] & 1) != 0)
            {
                if (!decode_double_from_str(out dbMin, s, 3))
                    return false;
            }
            else
                dbMin = double.NaN;
            if ((s[2] & 2) != 0)
            {
                if (!decode_double_from_str(out dbMax, s, 19))
                    return false;
            }
            else
                dbMax = double.NaN;
            return true;
        }
        public static bool encode_shift(double dbShift, out string str)
        {
            char[] s = new char[SHIFTTOSTR_BUFSIZE];
            s[0] = '@';
            s[1] = 's';
            encode_dbl_to_str(dbShift, s, 2);
            s[18] = '\0';
            str = new string(s);
            return true;
        }
        public static bool encode_static(double dbStatic, out string str)
        {
            char[] s = new char[SHIFTTOSTR_BUFSIZE];
            s[0] = '@';
            s[1] = 'c';
            encode_dbl_to_str(dbStatic, s, 2);
            s[18] = '\0';
            str = new string(s);
            return true;
        }
        public static bool decode_shift(out double dbShift, string s)
        {
            dbShift = 0.0;
            if (s.Length < SHIFTTOSTR_BUFSIZE - 1)
                return false;
            if (s[0] != '@' || s[1] != 's')
                return false;
            return decode_double_from_str(out dbShift, s, 2);
        }
        public static bool decode_static(out double dbStatic, string s)
        {
            dbStatic = 0.0;
            if (s.Length < SHIFTTOSTR_BUFSIZE - 1)
                return false;
            if (s[0] != '@' || s[1] != 'c')
                return false;
            return decode_double_from_str(out dbStatic, s, 2);
        }
        public static bool encode_name(string name, out string str)
        {
            str = "@n<@" + name + "@>";
            return true;
        }
        public static bool decode_name(out string name, string s)
        {
            name = "";
            if (s == null || s.Length < 6)
                return false;
            if (s[0] != '@' ||s[1] != 'n' || s[2] != '<')
                return false;
            if (s[3] != '@')
                return false;
            int k = s.IndexOf("@>", 4, StringComparison.Ordinal);
            if (k < 0)
                return false;
            name = s.Substring(4, k - 4);
            return true;
        }
    }
}
