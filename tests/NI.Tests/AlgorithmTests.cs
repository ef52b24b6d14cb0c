/*
 * Checks SimpleRule's text validators, GBK byte-pair checks, wildcard matching and
 * full-width/half-width conversions by asserting the results for sample inputs. It also calls the
 * obsolete RegexVerifier for one wildcard and one email case.
 */
using System.Text;
using LORDELIX.Algorithm;
using LORDELIX.Reflection;
using Xunit;

namespace NI.Tests
{
    /// <summary>
    /// 简单规则的检查和转换。
    /// </summary>
    [CodeHistory("2026-12-13", "开发者")]
    public class AlgorithmTests
    {
        [Fact]
        public void SimpleRulesCheckText()
        {
            Assert.True(SimpleRule.IsValidEmail("wang.wei@mail.example.com"));
            Assert.False(SimpleRule.IsValidEmail("wang.wei@"));
            Assert.True(SimpleRule.IsDate("2011-01-15 10:30"));
            Assert.False(SimpleRule.IsDate("2011/01/15"));
            Assert.True(SimpleRule.IsEnName("JOHN O'NEIL"));
            Assert.False(SimpleRule.IsEnName("john"));
            Assert.True(SimpleRule.IsName("王小明"));
            Assert.False(SimpleRule.IsName("王1"));
            Assert.True(SimpleRule.IsPaperCode("AB12(3)"));
            Assert.False(SimpleRule.IsPaperCode("AB-12"));
            Assert.True(SimpleRule.IsSpecialChar("a！b"));
            Assert.False(SimpleRule.IsSpecialChar("ab 12"));
        }

        [Fact]
        public void GbkChecksReadBytePairsAsLatin1Characters()
        {
            // Encoding "中" with code page 936 gives two bytes. Decoding them as Latin-1 (28591)
            // maps each byte to one char, producing the two-character string the GBK checks take.
            string pair = Encoding.GetEncoding(28591).GetString(Encoding.GetEncoding(936).GetBytes("中"));
            Assert.True(SimpleRule.CheckGb2312(pair));
            // Plain ASCII letters do not form a GB2312 pair, and an empty string is rejected.
            Assert.False(SimpleRule.CheckGb2312("ab"));
            Assert.True(SimpleRule.CheckGbk(pair));
            Assert.False(SimpleRule.CheckGbk(""));
        }

        [Fact]
        public void WildcardsMatchLikeFileNames()
        {
            // Case and surrounding whitespace are ignored, and * spans any run of characters.
            Assert.True(SimpleRule.IsMatchingWildcard(" Report2011.XLS ", "report*.xls"));
            Assert.True(SimpleRule.IsMatchingWildcard("a1.txt", "a?.txt"));
            // The ? must match exactly one character at its own position, and this name has none
            // there.
            Assert.False(SimpleRule.IsMatchingWildcard("ab.txt", "a.?txt"));
            Assert.True(SimpleRule.IsMatchingWildcard("README", "readme"));
            Assert.False(SimpleRule.IsMatchingWildcard("readme", " "));
#pragma warning disable 618
            // Parentheses and plus signs in names and patterns are matched literally.
            Assert.True(RegexVerifier.IsMatchingWildcard("(1)+.txt", "(?)+.*"));
            Assert.True(RegexVerifier.IsValidEmail("a@b.cn"));
#pragma warning restore 618
        }

        [Fact]
        public void WidthConversionsAndValidNames()
        {
            Assert.True(SimpleRule.IsDbc("ab 1"));
            Assert.False(SimpleRule.IsDbc("aｂ"));
            Assert.True(SimpleRule.IsSbc("ａｂ中"));
            Assert.False(SimpleRule.IsSbc("aｂ"));
            Assert.Equal("ＮＩ　１．０", SimpleRule.ToSbc("NI 1.0"));
            // ToDbc also trims the text and maps the ideographic space to an ASCII space.
            Assert.Equal("NI 1.0", SimpleRule.ToDbc(" ＮＩ　１．０ "));
            Assert.Equal('A', SimpleRule.ToDbc('Ａ'));
            Assert.Equal(' ', SimpleRule.ToDbc('　'));
            // Spaces and digits of either width are removed, leaving only the Chinese characters.
            Assert.Equal("王小明", SimpleRule.GetValidName("王 小明１2"));
            Assert.Equal("JOHN O'NEIL", SimpleRule.GetValidEnName("john o'neil3"));
            // Full-width letters are converted to half width first. Letters, digits and
            // parentheses are kept, and '-' and '。' are dropped.
            Assert.Equal("ab12(3)", SimpleRule.GetValidOPaperCode("ａb-12(3)。"));
        }
    }
}
