using Xunit;

namespace Gandalf.Tests
{
    public class ResourcesTests
    {
        [Fact]
        public void EveryStringTableAnswersItsKeys()
        {
            Assert.Equal("AboutHeaderTitle", Resources.Strings.AboutHeaderTitle);
            Assert.Equal("ROSRollbackFailedTitleLabel", Resources.Strings.ROSRollbackFailedTitleLabel);
            foreach (var table in new[] { typeof(Resources.Strings), typeof(Resources.StringsLegal), typeof(Resources.Droid.StringsOS) })
            {
                foreach (var property in table.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
                {
                    if (property.PropertyType == typeof(string))
                    {
                        Assert.Equal(property.Name, (string)property.GetValue(null));
                    }
                }
            }
        }
    }
}
