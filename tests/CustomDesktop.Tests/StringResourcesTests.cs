/*
 * Checks that every public static string property on StringResources returns a non-null value,
 * then pins one tooltip's exact text.
 */
using System.Linq;
using System.Reflection;
using Xunit;

namespace CustomDesktop.Tests
{
    public class StringResourcesTests
    {
        [Fact]
        public void EveryStringTheDesignerNamesIsInTheResources()
        {
            // GetValue(null) works because the properties are static; the lazy query runs only
            // when Assert.Empty enumerates it.
            var missing = typeof(StringResources).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string) && p.GetValue(null) == null)
                .Select(p => p.Name);

            Assert.Empty(missing);
            Assert.Equal("Press 'Y' to accept this incoming contact", StringResources.ContactAlertAcceptTooltip);
        }
    }
}
