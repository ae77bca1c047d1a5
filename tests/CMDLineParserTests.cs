/*
 * Checks that CMDLineParser.Parse picks the operation from its first argument alone, whatever its
 * case, and gives UnDefined for an unknown switch or for no arguments.
 */
using DalreNo;
using Xunit;

namespace DalreNo.Tests
{
    public class CMDLineParserTests
    {
        [Theory]
        [InlineData("/I", OperationType.Install)]
        [InlineData("/r", OperationType.ReApply)]
        [InlineData("/SU", OperationType.SetUsrProfile)]
        [InlineData("/ss", OperationType.SetSysProfile)]
        [InlineData("/sa", OperationType.SetOrAssociateSysProfile)]
        [InlineData("/RS", OperationType.ResetSysProfile)]
        [InlineData("/DP", OperationType.DisAssociateProfiles)]
        [InlineData("/RP", OperationType.RemoveProfile)]
        [InlineData("/USRAGENT", OperationType.UserAgent)]
        [InlineData("/verifyprofile", OperationType.UnDefined)]
        [InlineData("/X", OperationType.UnDefined)]
        public void FirstArgumentSelectsTheOperationWhateverItsCase(string argument, OperationType expected)
        {
            // The trailing /I shows that later arguments never decide the result: with /X first,
            // the result is still UnDefined.
            Assert.Equal(expected, CMDLineParser.Parse(new[] { argument, "/I" }));
        }

        [Fact]
        public void NoArgumentIsUndefined()
        {
            // An empty array must give UnDefined rather than throw.
            Assert.Equal(OperationType.UnDefined, CMDLineParser.Parse(new string[0]));
        }
    }
}
