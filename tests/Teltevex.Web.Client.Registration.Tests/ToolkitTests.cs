using System;
using System.Collections.Generic;
using ZENMETRA.Common.Localization.Resource;
using ZENMETRA.Common.Utils.Serialization;
using Xunit;

namespace Teltevex.Web.Client.Registration.Tests
{
    public class ToolkitTests
    {
        [Serializable]
        public class Sample
        {
            public string Name { get; set; }
            public List<int> Values { get; set; }
        }

        [Fact]
        public void Binary_and_BSON_serializers_round_trip()
        {
            var sample = new Sample { Name = "Türkçe ışık", Values = new List<int> { 0, 255, -1 } };

            foreach (var serializer in new[] { NSerializer.Binary, NSerializer.BSON })
            {
                var back = serializer.Deserialize<Sample>(serializer.Serialize(sample));
                Assert.Equal(sample.Name, back.Name);
                Assert.Equal(sample.Values, back.Values);
            }
        }

        [Fact]
        public void Resource_key_translates_from_content_resource_with_its_arguments()
        {
            Assert.Equal("Type Foo cannot be found.", ResourceEnum.CannotFindTypeError.Translate(true, "Foo").Value);
        }
    }
}
