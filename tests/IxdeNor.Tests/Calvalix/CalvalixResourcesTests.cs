using System;
using System.Linq;
using System.Reflection;
using IxdeNor.Resources.CALVALIX;
using Xunit;

namespace IxdeNor.Tests.Calvalix
{
    public class CalvalixResourcesTests
    {
        [Fact]
        public void EveryKeyHasAnEnglishTextInTheEmbeddedResources()
        {
            // A manifest name that differs from the ResourceManager's base name would throw here.
            var keys = typeof(CALVALIXResources).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string));
            foreach (PropertyInfo key in keys)
            {
                Assert.False(string.IsNullOrWhiteSpace((string)key.GetValue(null)), key.Name);
            }

            Assert.True(Uri.IsWellFormedUriString(CALVALIXResources.PrivacyPolicyUrl, UriKind.Absolute));
            Assert.Contains("the wall", string.Format(CALVALIXResources.InvalidValueThickness, CALVALIXResources.TheWall));
        }
    }
}
