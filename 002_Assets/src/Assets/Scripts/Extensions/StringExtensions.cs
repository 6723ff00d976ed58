/*
 * Provides string extension helpers for random-string generation from a character pool, lenient
 * parsing, hashing, URL and path joining, query-string building, line-break replacement, pattern
 * counting and emoji detection. The parsers fall back to 0, false, null or default(DateTime)
 * instead of throwing. ComputeHash returns Base64, while the other hash methods return lowercase
 * hex. The methods share no state, except that Random draws from RandomProvider.Random. The
 * salted-hash overloads chain: the shorter ones fill in UTF-8 and then SHA1, and the full one
 * appends the salt and routes to one of three hex hash methods. UrlCombine and PathCombine share a
 * private Combine that differs only by delimiter, and HasEmoji rebuilds code points from UTF-16
 * units and checks each against the fixed IsEmoji list.
 */
namespace Assets.Scripts.Extensions
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;
    using Assets.Scripts.Components.Common;
    using Burst.Shared.Dto.Battle.Core;

    #endregion

    /// <summary>
    /// Every method is an extension, so a null receiver is passed in like any other argument, and
    /// each method's own checks decide what a null string produces.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        ///     指定された文字数の文字列を生成します。
        /// </summary>
        /// <param name="baseCharacters"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string Random(this string baseCharacters, int length)
        {
            // Each character is an independent draw from the shared generator, so characters can
            // repeat. A pool that holds duplicates weights those characters more: with pool "aab",
            // 'a' is picked about two times in three.
            var rand = RandomProvider.Random;
            // The draw is used directly as an index, so it must land in 0..len-1. The pool must
            // therefore be non-empty whenever length is positive, and a null pool fails at this
            // line.
            var len = baseCharacters.Length;
            var builder = new StringBuilder();
            // A length of zero or less skips the loop and returns an empty string.
            for (var i = 0; i < length; i++)
            {
                var idx = rand.Next(0, len);
                builder.Append(baseCharacters[idx]);
            }
            return builder.ToString();
        }

        /// <summary>
        ///     intに変換します。
        /// </summary>
        /// <param name="str">intに変換する文字列</param>
        /// <returns>intに変換した値</returns>
        public static int ToIntOrDefault(this string str)
        {
            int ret;
            // int.TryParse returns false for null, empty text, non-numeric text and values outside
            // the int range, so "12a", null and "2147483648" all give 0. A real "0" cannot be told
            // apart from a failure; use the nullable variant below when that matters.
            return int.TryParse(str, out ret) ? ret : 0;
        }

        /// <summary>
        ///     intに変換します。
        /// </summary>
        /// <param name="str">intに変換する文字列</param>
        /// <returns>intに変換した値</returns>
        public static int? ToNullableIntOrDefault(this string str)
        {
            int ret;
            // The parsing rules match ToIntOrDefault, but failure yields null, so "0" gives 0
            // while "abc" gives null. The cast to int? lets both branches of the conditional share
            // one type.
            return int.TryParse(str, out ret) ? ret : (int?) null;
        }

        /// <summary>
        ///     longに変換します。
        /// </summary>
        /// <param name="str">longに変換する文字列</param>
        /// <returns>longに変換した値</returns>
        public static long ToLongOrDefault(this string str)
        {
            long ret;
            // Parses across the range of long, so "2147483648" succeeds here while ToIntOrDefault
            // returns 0 for it. Anything unparsable, including null, gives 0.
            return long.TryParse(str, out ret) ? ret : 0;
        }

        /// <summary>
        ///     boolに変換します。
        /// </summary>
        /// <param name="str">boolに変換する文字列</param>
        /// <returns>boolに変換した値</returns>
        public static bool ToBoolOrDefault(this string str)
        {
            bool ret;
            // bool.TryParse accepts only "true" or "false", ignoring case and surrounding
            // whitespace. "1", "yes" and null all give false, the same value a parsed "false"
            // gives.
            return bool.TryParse(str, out ret) ? ret : false;
        }

        /// <summary>
        ///     DateTimeに変換します。
        /// </summary>
        /// <param name="str">DateTimeに変換する文字列</param>
        /// <returns>DateTimeに変換した値</returns>
        public static DateTime ToDateTimeOrDefault(this string str)
        {
            DateTime ret;
            // Parsing follows the current culture's date formats. On failure the result is
            // default(DateTime), which is DateTime.MinValue, so callers detect bad input by
            // comparing against that value.
            return DateTime.TryParse(str, out ret) ? ret : default(DateTime);
        }

        /// <summary>
        ///     パスワードなどの文字列のハッシュ化をBase64でエンコードして取得します
        /// </summary>
        /// <param name="value">string</param>
        /// <param name="hashAlgorithm">HashAlgorithm</param>
        /// <returns>
        ///     hashAlgorithmで変換した文字列
        /// </returns>
        public static string ComputeHash(this string value, HashAlgorithm hashAlgorithm)
        {
            // The algorithm is checked before the value, so when both are bad the exception names
            // hashAlgorithm.
            if (hashAlgorithm == null)
            {
                throw new ArgumentNullException("hashAlgorithm");
            }

            // An empty string is rejected along with null, and both raise ArgumentNullException,
            // so "" can never be hashed through this method.
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException("value");
            }

            // The text is always encoded as UTF-8 here. The caller's algorithm instance is used
            // but neither created nor disposed, so its lifetime stays with the caller.
            var byteData = Encoding.UTF8.GetBytes(value);
            var hashData = hashAlgorithm.ComputeHash(byteData);
            // Unlike the ComputeXxxHash methods below, this digest is returned as Base64, not hex.
            // A 20-byte SHA1 digest becomes 28 characters and a 32-byte SHA256 digest becomes 44,
            // so values from this method and from the hex methods are never equal strings.
            return Convert.ToBase64String(hashData);
        }

        /// <summary>
        ///     ソルトハッシュのデフォルトエンコーディングはUTF8です。
        /// </summary>
        /// <param name="value">
        ///     対象の文字列
        /// </param>
        /// <param name="salt">
        ///     ソルト
        /// </param>
        /// <returns>
        /// </returns>
        public static string ComputeSaltedHash(this string value, string salt)
        {
            // Fixes the encoding to UTF-8 and passes on to the three-argument overload, which in
            // turn fixes the algorithm.
            return ComputeSaltedHash(value, salt, Encoding.UTF8);
        }

        /// <summary>
        ///     指定したエンコーディングでソルトハッシュを計算します。
        /// </summary>
        /// <param name="value">
        ///     対象の文字列
        /// </param>
        /// <param name="salt">
        ///     ソルト
        /// </param>
        /// <param name="enc">
        /// </param>
        /// <returns>
        /// </returns>
        public static string ComputeSaltedHash(this string value, string salt, Encoding enc)
        {
            // Fixes the algorithm name to "SHA1", so both shorter overloads return a 40-character
            // lowercase hex SHA1 of value + salt.
            return ComputeSaltedHash(value, salt, "SHA1", enc);
        }

        /// <summary>
        ///     指定したハッシュアルゴリズムで、指定したエンコーディングでソルトハッシュを計算します。
        /// </summary>
        /// <param name="value">
        ///     対象の文字列
        /// </param>
        /// <param name="salt">
        ///     ソルト
        /// </param>
        /// <param name="hashAlgorithm">
        ///     ハッシュアルゴリズム(MD5, SHA1, SHA256対応）
        /// </param>
        /// <param name="enc">
        /// </param>
        /// <returns>
        /// </returns>
        public static string ComputeSaltedHash(this string value, string salt, string hashAlgorithm, Encoding enc)
        {
            // The name match is exact and case-sensitive, so "sha256" or "SHA-256" falls to the
            // default branch and throws. Adding an algorithm means adding a case here and a
            // matching hash method below.
            switch (hashAlgorithm)
            {
                case "MD5":
                    // The salt is appended after the value by plain concatenation before encoding,
                    // so value "abc" with salt "xyz" hashes the text "abcxyz". A null salt or a
                    // null value concatenates as nothing, so both null hashes the empty string.
                    return ComputeMD5Hash(value + salt, enc);
                case "SHA1":
                    return ComputeSHA1Hash(value + salt, enc);
                case "SHA256":
                    return ComputeSHA256Hash(value + salt, enc);
                default:
                    // Nothing is hashed before this throws, and the message carries the unmatched
                    // name, so a misspelled algorithm shows up in the exception text.
                    throw new InvalidOperationException(string.Format("hashAlgorithm:{0}のComputeSaltedHashは実装されていません。",
                                                                      hashAlgorithm));
            }
        }

        /// <summary>
        ///     MD5ハッシュで変換した文字列を取得
        /// </summary>
        /// <param name="value">
        ///     対象の文字
        /// </param>
        /// <param name="encoding">
        ///     encoding
        /// </param>
        /// <returns>
        ///     ハッシュ文字列
        /// </returns>
        public static string ComputeMD5Hash(this string value, Encoding encoding)
        {
            // The caller's encoding decides the bytes, so the same text hashed with UTF-8 and with
            // UTF-16 gives different digests. A null value or a null encoding throws here.
            var byteData = encoding.GetBytes(value);
            var hashData = MD5.Create().ComputeHash(byteData);
            // BitConverter.ToString gives uppercase byte pairs joined by hyphens, such as "0A-1B".
            // Lowercasing and removing the hyphens turns that into "0a1b", so a 16-byte MD5 digest
            // becomes 32 hex characters.
            return BitConverter.ToString(hashData).ToLower().Replace("-", string.Empty);
        }

        /// <summary>
        ///     SHA1ハッシュで変換した文字列を取得
        /// </summary>
        /// <param name="value">
        ///     対象の文字
        /// </param>
        /// <param name="encoding">
        ///     encoding
        /// </param>
        /// <returns>
        ///     ハッシュ文字列
        /// </returns>
        public static string ComputeSHA1Hash(this string value, Encoding encoding)
        {
            var byteData = encoding.GetBytes(value);
            // This follows the same pipeline as ComputeMD5Hash with a new SHA1 instance per call.
            // The 20-byte digest becomes 40 lowercase hex characters.
            var hashData = SHA1.Create().ComputeHash(byteData);
            return BitConverter.ToString(hashData).ToLower().Replace("-", string.Empty);
        }

        /// <summary>
        ///     SHA256ハッシュで変換した文字列を取得
        /// </summary>
        /// <param name="value">
        ///     対象の文字
        /// </param>
        /// <param name="encoding">
        ///     encoding
        /// </param>
        /// <returns>
        ///     ハッシュ文字列
        /// </returns>
        public static string ComputeSHA256Hash(this string value, Encoding encoding)
        {
            var byteData = encoding.GetBytes(value);
            // This follows the same pipeline with a new SHA256 instance per call. The 32-byte
            // digest becomes 64 lowercase hex characters.
            var hashData = SHA256.Create().ComputeHash(byteData);
            return BitConverter.ToString(hashData).ToLower().Replace("-", string.Empty);
        }

        /// <summary>
        ///     クエリ文字列を追加します。
        ///     クエリがすでにあれば & つけて連結、
        ///     されていなかったら ? つけて連結。
        ///     使えそうだから入れておくだけの行儀の悪い拡張メソッド
        /// </summary>
        /// <param name="url">url</param>
        /// <param name="key">追加するクエリの key</param>
        /// <param name="value">追加するクエリの value</param>
        /// <returns>
        ///     イイ感じに?&つけてkey,valueを追加したurl
        /// </returns>
        public static string AddQueryString(this string url, string key, object value)
        {
            // Only the key is validated for emptiness. An empty url gives "?key=value", but a null
            // url throws at the Contains call below.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("key is null or empty");
            }

            // Null is rejected, while an empty value is allowed and gives "key=".
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // The separator depends only on whether any "?" is already present: "a?x=1" plus y=2
            // gives "a?x=1&y=2", and "a" gives "a?y=2". Key and value are inserted through string
            // formatting as they are, with no URL encoding, so spaces or "&" pass through
            // unchanged.
            return url + (url.Contains("?") ? "&" : "?") + string.Format("{0}={1}", key, value);
        }

        /// <summary>
        ///     / で繋げる
        /// </summary>
        /// <param name="url">url</param>
        /// <param name="path">path</param>
        /// <returns>
        ///     / でちゃんと繋がったURL
        /// </returns>
        public static string UrlCombine(this string url, string path)
        {
            // Joins with "/" through Combine, which leaves exactly one delimiter at the seam when
            // at most one side carried one.
            return Combine(url, path, "/");
        }

        /// <summary>
        ///     指定したクエリパラメータを持たせます
        /// </summary>
        /// <param name="url">url</param>
        /// <param name="parameters">追加するパラメータ</param>
        /// <returns></returns>
        public static string AddQueryParameter(this string url, IDictionary<string, string> parameters)
        {
            // A null or empty dictionary returns url unchanged, even when url is null, so no "?"
            // is appended when there is nothing to add.
            if (parameters == null || !parameters.Any())
            {
                return url;
            }

            var sb = new StringBuilder(url);
            // Entries with null values are skipped, and the rest are appended in the dictionary's
            // enumeration order. The "?" or "&" choice is re-checked against the text built so
            // far: "a" with {x:1, y:2} gives "a?x=1&y=2", and "a?z=0" gives "a?z=0&x=1&y=2". Keys
            // and values are not encoded.
            parameters
                .Where(x => x.Value != null)
                .ForEach(
                    x =>
                    sb.AppendFormat((sb.ToString().Contains("?") ? "&{0}={1}" : "?{0}={1}"), x.Key, x.Value));

            return sb.ToString();
        }

        /// <summary>
        ///     \ で繋げる
        /// </summary>
        /// <param name="url">url</param>
        /// <param name="path">path</param>
        /// <returns>
        ///     \ でちゃんと繋がったパス
        /// </returns>
        public static string PathCombine(this string url, string path)
        {
            // Joins with a backslash through the same Combine rules, so "dir" and "file" give
            // "dir\file". Forward slashes in either part are left untouched.
            return Combine(url, path, @"\");
        }

        /// <summary>
        ///     `br` が見つかった場合に改行文字（`environment.newline`）に置き換えます。
        /// </summary>
        /// <param name="text">テキスト</param>
        /// <returns>改行文字に置き換えたテキスト</returns>
        public static string ReplaceNewLine(this string text)
        {
            // Null becomes an empty string rather than null, so the result can be passed straight
            // on without a check.
            if (text == null)
            {
                return string.Empty;
            }

            // Only the exact lowercase "<br>" is replaced; "<BR>", "<br/>" and "<br />" stay as
            // they are. The inserted break is the platform's Environment.NewLine, not a fixed
            // "\n".
            return text.Replace("<br>", Environment.NewLine);
        }
        /// <summary>
        /// Counts non-overlapping regex matches, so target is a pattern, not literal text. "."
        /// counts every character except newlines, "aa" in "aaaa" counts 2, and a pattern with
        /// unbalanced brackets throws ArgumentException when the Regex is built.
        /// </summary>
        public static int CountString(this string text, string target)
        {
            // A new Regex is built on every call, and a null target throws ArgumentNullException
            // here.
            var regex = new Regex(target);
            return regex.Matches(text).Count;
        }

        /// <summary>
        ///     文字を繋げる
        /// </summary>
        /// <param name="url">url</param>
        /// <param name="path">path</param>
        /// <param name="delimiter">区切りに使う文字</param>
        /// <returns>
        ///     ちゃんと繋がったURL/パス
        /// </returns>
        private static string Combine(this string url, string path, string delimiter)
        {
            // Any null or empty part, including the delimiter, makes the whole result empty, so
            // UrlCombine("", "a") gives "" rather than "a".
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(path) || string.IsNullOrEmpty(delimiter))
            {
                return string.Empty;
            }

            // conbine data.
            if (url.EndsWith(delimiter) && path.StartsWith(delimiter))
            {
                // Both sides carry the delimiter, so the first character of path is dropped: "a/"
                // and "/b" give "a/b". Substring(1) removes exactly one character, which fits
                // because both callers pass a one-character delimiter; "a/" with "//b" still gives
                // "a//b".
                return url + path.Substring(1);
            }
            // Exactly one side carries the delimiter, so plain concatenation already yields a
            // single one: "a/" + "b" and "a" + "/b" both give "a/b".
            if ((url.EndsWith(delimiter) && !path.StartsWith(delimiter)) ||
                (!url.EndsWith(delimiter) && path.StartsWith(delimiter)))
            {
                return url + path;
            }
            // Neither side has the delimiter, so it is inserted between them: "a" and "b" give
            // "a/b".
            return url + delimiter + path;
        }

        /// <summary>
        /// Returns true as soon as any code point in the text appears in IsEmoji. Null or empty
        /// text gives false without scanning.
        /// </summary>
        public static bool HasEmoji(this string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }

            // The scan works on UTF-16 code units, so a character above the Basic Multilingual
            // Plane arrives as a high surrogate followed by a low surrogate, and the two must be
            // recombined before lookup.
            char[] characters = str.ToCharArray();
            // Holds the most recently computed code point. It starts at 0 so that the guard below
            // skips it until a real value has been set.
            int codePoint = 0;
            for (int index = 0; index < characters.Length; index++)
            {
                // A low surrogate means something only together with the high surrogate before it.
                // When the two form a valid pair, ConvertToUtf32 rebuilds the full code point: the
                // pair 0xD83C, 0xDF00 becomes 0x1F300.
                if (char.IsLowSurrogate(characters[index]))
                {
                    // The index > 0 test keeps the lookback in bounds when a low surrogate is the
                    // very first unit.
                    if (index > 0 && char.IsSurrogatePair(characters[index - 1], characters[index]))
                    {
                        codePoint = char.ConvertToUtf32(characters[index - 1], characters[index]);
                    }
                }
                else
                {
                    // Every other unit, including a high surrogate, is looked up as its own value.
                    // High surrogates lie in 0xD800 to 0xDBFF, where the list has no entries, so
                    // the pair is judged only on the next iteration, once the low half arrives.
                    codePoint = characters[index];
                }

                // The != 0 guard skips NUL characters and the initial value. A single listed code
                // point is enough to stop the scan.
                if (codePoint != 0 && IsEmoji(codePoint))
                {
                    return true;
                }
            }

            // Reached only when no unit or rebuilt pair matched the list.
            return false;
        }

        /// <summary>
        ///     コードポイントの絵文字判定
        ///     <see cref="https://ja.wikipedia.org/wiki/Unicode%E3%81%AE%E7%B5%B5%E6%96%87%E5%AD%97%E4%B8%80%E8%A6%A7" />
        /// </summary>
        /// <param name="codePoint">コードポイント</param>
        /// <returns>絵文字かどうか</returns>
        private static bool IsEmoji(int codePoint)
        {
            // Matches exact single code points only, with no ranges, so a value between two listed
            // ones, such as 0x1F312 between 0x1F311 and 0x1F313, returns false. The list mixes
            // values reachable from a single char with supplementary values that HasEmoji produces
            // only from surrogate pairs. To add a value, add one more case label; C# rejects a
            // duplicated label at compile time.
            switch (codePoint)
            {
                case 0xA9:
                case 0xAE:
                case 0x2002:
                case 0x2003:
                case 0x2005:
                case 0x203C:
                case 0x2049:
                case 0x2122:
                case 0x2139:
                case 0x2194:
                case 0x2195:
                case 0x2196:
                case 0x2197:
                case 0x2198:
                case 0x2199:
                case 0x21A9:
                case 0x21AA:
                case 0x231A:
                case 0x231B:
                case 0x23E9:
                case 0x23EA:
                case 0x23EB:
                case 0x23EC:
                case 0x23F0:
                case 0x23F3:
                case 0x24C2:
                case 0x25AA:
                case 0x25AB:
                case 0x25B6:
                case 0x25C0:
                case 0x25FB:
                case 0x25FC:
                case 0x25FD:
                case 0x25FE:
                case 0x2600:
                case 0x2601:
                case 0x260E:
                case 0x2611:
                case 0x2614:
                case 0x2615:
                case 0x261D:
                case 0x263A:
                case 0x2648:
                case 0x2649:
                case 0x264A:
                case 0x264B:
                case 0x264C:
                case 0x264D:
                case 0x264E:
                case 0x264F:
                case 0x2650:
                case 0x2651:
                case 0x2652:
                case 0x2653:
                case 0x2660:
                case 0x2663:
                case 0x2665:
                case 0x2666:
                case 0x2668:
                case 0x267B:
                case 0x267F:
                case 0x2693:
                case 0x26A0:
                case 0x26A1:
                case 0x26AA:
                case 0x26AB:
                case 0x26BD:
                case 0x26BE:
                case 0x26C4:
                case 0x26C5:
                case 0x26CE:
                case 0x26D4:
                case 0x26EA:
                case 0x26F2:
                case 0x26F3:
                case 0x26F5:
                case 0x26FA:
                case 0x26FD:
                case 0x2702:
                case 0x2705:
                case 0x2708:
                case 0x2709:
                case 0x270A:
                case 0x270B:
                case 0x270C:
                case 0x270F:
                case 0x2712:
                case 0x2714:
                case 0x2716:
                case 0x2728:
                case 0x2733:
                case 0x2734:
                case 0x2744:
                case 0x2747:
                case 0x274C:
                case 0x274E:
                case 0x2753:
                case 0x2754:
                case 0x2755:
                case 0x2757:
                case 0x2764:
                case 0x2795:
                case 0x2796:
                case 0x2797:
                case 0x27A1:
                case 0x27B0:
                case 0x2934:
                case 0x2935:
                case 0x2B05:
                case 0x2B06:
                case 0x2B07:
                case 0x2B1B:
                case 0x2B1C:
                case 0x2B50:
                case 0x2B55:
                case 0x3030:
                case 0x303D:
                case 0x3297:
                case 0x3299:
                case 0x1F004:
                case 0x1F0CF:
                case 0x1F170:
                case 0x1F171:
                case 0x1F17E:
                case 0x1F17F:
                case 0x1F18E:
                case 0x1F191:
                case 0x1F192:
                case 0x1F193:
                case 0x1F194:
                case 0x1F195:
                case 0x1F196:
                case 0x1F197:
                case 0x1F198:
                case 0x1F199:
                case 0x1F19A:
                case 0x1F1E8:
                case 0x1F1F3:
                case 0x1F1E9:
                case 0x1F1EA:
                case 0x1F1F8:
                case 0x1F1EB:
                case 0x1F1F7:
                case 0x1F1EC:
                case 0x1F1E7:
                case 0x1F1EE:
                case 0x1F1F9:
                case 0x1F1EF:
                case 0x1F1F5:
                case 0x1F1F0:
                case 0x1F1FA:
                case 0x1F201:
                case 0x1F202:
                case 0x1F21A:
                case 0x1F22F:
                case 0x1F232:
                case 0x1F233:
                case 0x1F234:
                case 0x1F235:
                case 0x1F236:
                case 0x1F237:
                case 0x1F238:
                case 0x1F239:
                case 0x1F23A:
                case 0x1F250:
                case 0x1F251:
                case 0x1F300:
                case 0x1F301:
                case 0x1F302:
                case 0x1F303:
                case 0x1F304:
                case 0x1F305:
                case 0x1F306:
                case 0x1F307:
                case 0x1F308:
                case 0x1F309:
                case 0x1F30A:
                case 0x1F30B:
                case 0x1F30C:
                case 0x1F30F:
                case 0x1F311:
                case 0x1F313:
                case 0x1F314:
                case 0x1F315:
                case 0x1F319:
                case 0x1F31B:
                case 0x1F31F:
                case 0x1F320:
                case 0x1F330:
                case 0x1F331:
                case 0x1F334:
                case 0x1F335:
                case 0x1F337:
                case 0x1F338:
                case 0x1F339:
                case 0x1F33A:
                case 0x1F33B:
                case 0x1F33C:
                case 0x1F33D:
                case 0x1F33E:
                case 0x1F33F:
                case 0x1F340:
                case 0x1F341:
                case 0x1F342:
                case 0x1F343:
                case 0x1F344:
                case 0x1F345:
                case 0x1F346:
                case 0x1F347:
                case 0x1F348:
                case 0x1F349:
                case 0x1F34A:
                case 0x1F34C:
                case 0x1F34D:
                case 0x1F34E:
                case 0x1F34F:
                case 0x1F351:
                case 0x1F352:
                case 0x1F353:
                case 0x1F354:
                case 0x1F355:
                case 0x1F356:
                case 0x1F357:
                case 0x1F358:
                case 0x1F359:
                case 0x1F35A:
                case 0x1F35B:
                case 0x1F35C:
                case 0x1F35D:
                case 0x1F35E:
                case 0x1F35F:
                case 0x1F360:
                case 0x1F361:
                case 0x1F362:
                case 0x1F363:
                case 0x1F364:
                case 0x1F365:
                case 0x1F366:
                case 0x1F367:
                case 0x1F368:
                case 0x1F369:
                case 0x1F36A:
                case 0x1F36B:
                case 0x1F36C:
                case 0x1F36D:
                case 0x1F36E:
                case 0x1F36F:
                case 0x1F370:
                case 0x1F371:
                case 0x1F372:
                case 0x1F373:
                case 0x1F374:
                case 0x1F375:
                case 0x1F376:
                case 0x1F377:
                case 0x1F378:
                case 0x1F379:
                case 0x1F37A:
                case 0x1F37B:
                case 0x1F380:
                case 0x1F381:
                case 0x1F382:
                case 0x1F383:
                case 0x1F384:
                case 0x1F385:
                case 0x1F386:
                case 0x1F387:
                case 0x1F388:
                case 0x1F389:
                case 0x1F38A:
                case 0x1F38B:
                case 0x1F38C:
                case 0x1F38D:
                case 0x1F38E:
                case 0x1F38F:
                case 0x1F390:
                case 0x1F391:
                case 0x1F392:
                case 0x1F393:
                case 0x1F3A0:
                case 0x1F3A1:
                case 0x1F3A2:
                case 0x1F3A3:
                case 0x1F3A4:
                case 0x1F3A5:
                case 0x1F3A6:
                case 0x1F3A7:
                case 0x1F3A8:
                case 0x1F3A9:
                case 0x1F3AA:
                case 0x1F3AB:
                case 0x1F3AC:
                case 0x1F3AD:
                case 0x1F3AE:
                case 0x1F3AF:
                case 0x1F3B0:
                case 0x1F3B1:
                case 0x1F3B2:
                case 0x1F3B3:
                case 0x1F3B4:
                case 0x1F3B5:
                case 0x1F3B6:
                case 0x1F3B7:
                case 0x1F3B8:
                case 0x1F3B9:
                case 0x1F3BA:
                case 0x1F3BB:
                case 0x1F3BC:
                case 0x1F3BD:
                case 0x1F3BE:
                case 0x1F3BF:
                case 0x1F3C0:
                case 0x1F3C1:
                case 0x1F3C2:
                case 0x1F3C3:
                case 0x1F3C4:
                case 0x1F3C6:
                case 0x1F3C8:
                case 0x1F3CA:
                case 0x1F3E0:
                case 0x1F3E1:
                case 0x1F3E2:
                case 0x1F3E3:
                case 0x1F3E5:
                case 0x1F3E6:
                case 0x1F3E7:
                case 0x1F3E8:
                case 0x1F3E9:
                case 0x1F3EA:
                case 0x1F3EB:
                case 0x1F3EC:
                case 0x1F3ED:
                case 0x1F3EE:
                case 0x1F3EF:
                case 0x1F3F0:
                case 0x1F40C:
                case 0x1F40D:
                case 0x1F40E:
                case 0x1F411:
                case 0x1F412:
                case 0x1F414:
                case 0x1F417:
                case 0x1F418:
                case 0x1F419:
                case 0x1F41A:
                case 0x1F41B:
                case 0x1F41C:
                case 0x1F41D:
                case 0x1F41E:
                case 0x1F41F:
                case 0x1F420:
                case 0x1F421:
                case 0x1F422:
                case 0x1F423:
                case 0x1F424:
                case 0x1F425:
                case 0x1F426:
                case 0x1F427:
                case 0x1F428:
                case 0x1F429:
                case 0x1F42B:
                case 0x1F42C:
                case 0x1F42D:
                case 0x1F42E:
                case 0x1F42F:
                case 0x1F430:
                case 0x1F431:
                case 0x1F432:
                case 0x1F433:
                case 0x1F434:
                case 0x1F435:
                case 0x1F436:
                case 0x1F437:
                case 0x1F438:
                case 0x1F439:
                case 0x1F43A:
                case 0x1F43B:
                case 0x1F43C:
                case 0x1F43D:
                case 0x1F43E:
                case 0x1F440:
                case 0x1F442:
                case 0x1F443:
                case 0x1F444:
                case 0x1F445:
                case 0x1F446:
                case 0x1F447:
                case 0x1F448:
                case 0x1F449:
                case 0x1F44A:
                case 0x1F44B:
                case 0x1F44C:
                case 0x1F44D:
                case 0x1F44E:
                case 0x1F44F:
                case 0x1F450:
                case 0x1F451:
                case 0x1F452:
                case 0x1F453:
                case 0x1F454:
                case 0x1F455:
                case 0x1F456:
                case 0x1F457:
                case 0x1F458:
                case 0x1F459:
                case 0x1F45A:
                case 0x1F45B:
                case 0x1F45C:
                case 0x1F45D:
                case 0x1F45E:
                case 0x1F45F:
                case 0x1F460:
                case 0x1F461:
                case 0x1F462:
                case 0x1F464:
                case 0x1F466:
                case 0x1F467:
                case 0x1F468:
                case 0x1F469:
                case 0x1F46A:
                case 0x1F46B:
                case 0x1F46E:
                case 0x1F46F:
                case 0x1F470:
                case 0x1F471:
                case 0x1F472:
                case 0x1F473:
                case 0x1F474:
                case 0x1F475:
                case 0x1F476:
                case 0x1F477:
                case 0x1F478:
                case 0x1F479:
                case 0x1F47A:
                case 0x1F47B:
                case 0x1F47C:
                case 0x1F47D:
                case 0x1F47E:
                case 0x1F47F:
                case 0x1F480:
                case 0x1F481:
                case 0x1F482:
                case 0x1F483:
                case 0x1F484:
                case 0x1F485:
                case 0x1F486:
                case 0x1F487:
                case 0x1F488:
                case 0x1F489:
                case 0x1F48A:
                case 0x1F48B:
                case 0x1F48C:
                case 0x1F48D:
                case 0x1F48E:
                case 0x1F48F:
                case 0x1F490:
                case 0x1F491:
                case 0x1F492:
                case 0x1F493:
                case 0x1F494:
                case 0x1F495:
                case 0x1F496:
                case 0x1F497:
                case 0x1F498:
                case 0x1F499:
                case 0x1F49A:
                case 0x1F49B:
                case 0x1F49C:
                case 0x1F49D:
                case 0x1F49E:
                case 0x1F49F:
                case 0x1F4A0:
                case 0x1F4A1:
                case 0x1F4A2:
                case 0x1F4A3:
                case 0x1F4A4:
                case 0x1F4A5:
                case 0x1F4A6:
                case 0x1F4A7:
                case 0x1F4A8:
                case 0x1F4A9:
                case 0x1F4AA:
                case 0x1F4AB:
                case 0x1F4AC:
                case 0x1F4AE:
                case 0x1F4AF:
                case 0x1F4B0:
                case 0x1F4B1:
                case 0x1F4B2:
                case 0x1F4B3:
                case 0x1F4B4:
                case 0x1F4B5:
                case 0x1F4B8:
                case 0x1F4B9:
                case 0x1F4BA:
                case 0x1F4BB:
                case 0x1F4BC:
                case 0x1F4BD:
                case 0x1F4BE:
                case 0x1F4BF:
                case 0x1F4C0:
                case 0x1F4C1:
                case 0x1F4C2:
                case 0x1F4C3:
                case 0x1F4C4:
                case 0x1F4C5:
                case 0x1F4C6:
                case 0x1F4C7:
                case 0x1F4C8:
                case 0x1F4C9:
                case 0x1F4CA:
                case 0x1F4CB:
                case 0x1F4CC:
                case 0x1F4CD:
                case 0x1F4CE:
                case 0x1F4CF:
                case 0x1F4D0:
                case 0x1F4D1:
                case 0x1F4D2:
                case 0x1F4D3:
                case 0x1F4D4:
                case 0x1F4D5:
                case 0x1F4D6:
                case 0x1F4D7:
                case 0x1F4D8:
                case 0x1F4D9:
                case 0x1F4DA:
                case 0x1F4DB:
                case 0x1F4DC:
                case 0x1F4DD:
                case 0x1F4DE:
                case 0x1F4DF:
                case 0x1F4E0:
                case 0x1F4E1:
                case 0x1F4E2:
                case 0x1F4E3:
                case 0x1F4E4:
                case 0x1F4E5:
                case 0x1F4E6:
                case 0x1F4E7:
                case 0x1F4E8:
                case 0x1F4E9:
                case 0x1F4EA:
                case 0x1F4EB:
                case 0x1F4EE:
                case 0x1F4F0:
                case 0x1F4F1:
                case 0x1F4F2:
                case 0x1F4F3:
                case 0x1F4F4:
                case 0x1F4F6:
                case 0x1F4F7:
                case 0x1F4F9:
                case 0x1F4FA:
                case 0x1F4FB:
                case 0x1F4FC:
                case 0x1F503:
                case 0x1F50A:
                case 0x1F50B:
                case 0x1F50C:
                case 0x1F50D:
                case 0x1F50E:
                case 0x1F50F:
                case 0x1F510:
                case 0x1F511:
                case 0x1F512:
                case 0x1F513:
                case 0x1F514:
                case 0x1F516:
                case 0x1F517:
                case 0x1F518:
                case 0x1F519:
                case 0x1F51A:
                case 0x1F51B:
                case 0x1F51C:
                case 0x1F51D:
                case 0x1F51E:
                case 0x1F51F:
                case 0x1F520:
                case 0x1F521:
                case 0x1F522:
                case 0x1F523:
                case 0x1F524:
                case 0x1F525:
                case 0x1F526:
                case 0x1F527:
                case 0x1F528:
                case 0x1F529:
                case 0x1F52A:
                case 0x1F52B:
                case 0x1F52E:
                case 0x1F52F:
                case 0x1F530:
                case 0x1F531:
                case 0x1F532:
                case 0x1F533:
                case 0x1F534:
                case 0x1F535:
                case 0x1F536:
                case 0x1F537:
                case 0x1F538:
                case 0x1F539:
                case 0x1F53A:
                case 0x1F53B:
                case 0x1F53C:
                case 0x1F53D:
                case 0x1F550:
                case 0x1F551:
                case 0x1F552:
                case 0x1F553:
                case 0x1F554:
                case 0x1F555:
                case 0x1F556:
                case 0x1F557:
                case 0x1F558:
                case 0x1F559:
                case 0x1F55A:
                case 0x1F55B:
                case 0x1F5FB:
                case 0x1F5FC:
                case 0x1F5FD:
                case 0x1F5FE:
                case 0x1F5FF:
                case 0x1F601:
                case 0x1F602:
                case 0x1F603:
                case 0x1F604:
                case 0x1F605:
                case 0x1F606:
                case 0x1F609:
                case 0x1F60A:
                case 0x1F60B:
                case 0x1F60C:
                case 0x1F60D:
                case 0x1F60F:
                case 0x1F612:
                case 0x1F613:
                case 0x1F614:
                case 0x1F616:
                case 0x1F618:
                case 0x1F61A:
                case 0x1F61C:
                case 0x1F61D:
                case 0x1F61E:
                case 0x1F620:
                case 0x1F621:
                case 0x1F622:
                case 0x1F623:
                case 0x1F624:
                case 0x1F625:
                case 0x1F628:
                case 0x1F629:
                case 0x1F62A:
                case 0x1F62B:
                case 0x1F62D:
                case 0x1F630:
                case 0x1F631:
                case 0x1F632:
                case 0x1F633:
                case 0x1F635:
                case 0x1F637:
                case 0x1F638:
                case 0x1F639:
                case 0x1F63A:
                case 0x1F63B:
                case 0x1F63C:
                case 0x1F63D:
                case 0x1F63E:
                case 0x1F63F:
                case 0x1F640:
                case 0x1F645:
                case 0x1F646:
                case 0x1F647:
                case 0x1F648:
                case 0x1F649:
                case 0x1F64A:
                case 0x1F64B:
                case 0x1F64C:
                case 0x1F64D:
                case 0x1F64E:
                case 0x1F64F:
                case 0x1F680:
                case 0x1F683:
                case 0x1F684:
                case 0x1F685:
                case 0x1F687:
                case 0x1F689:
                case 0x1F68C:
                case 0x1F68F:
                case 0x1F691:
                case 0x1F692:
                case 0x1F693:
                case 0x1F695:
                case 0x1F697:
                case 0x1F699:
                case 0x1F69A:
                case 0x1F6A2:
                case 0x1F6A4:
                case 0x1F6A5:
                case 0x1F6A7:
                case 0x1F6A8:
                case 0x1F6A9:
                case 0x1F6AA:
                case 0x1F6AB:
                case 0x1F6AC:
                case 0x1F6AD:
                case 0x1F6B2:
                case 0x1F6B6:
                case 0x1F6B9:
                case 0x1F6BA:
                case 0x1F6BB:
                case 0x1F6BC:
                case 0x1F6BD:
                case 0x1F6BE:
                case 0x1F6C0:
                    // Every listed value falls through to this single return.
                    return true;
            }
            // Any value not listed, including every surrogate value, is reported as not an emoji.
            return false;
        }
    }
}
