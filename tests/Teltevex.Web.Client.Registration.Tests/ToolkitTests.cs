/*
 * Checks parts of the toolkit: serializer round trips and translation through resource keys and
 * through the resource pool. It also checks NString comparison, NList removal events and NConsumer
 * after a cancelled item. The last checks cover settings metadata for a self-referencing type,
 * type cache lookups and DistinctBy enumerated twice.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Teltevex.Web.Client.Registration.Tests;
using ZENMETRA.Common.Localization;
using ZENMETRA.Common.Localization.Attributes;
using ZENMETRA.Common.Localization.Resource;
using ZENMETRA.Common.Localization.ResourcePool;
using ZENMETRA.Common.Types.Basic;
using ZENMETRA.Common.Types.Collections;
using ZENMETRA.Common.Types.Patterns;
using ZENMETRA.Common.Types.Settings;
using ZENMETRA.Common.Utils.Extensions;
using ZENMETRA.Common.Utils.Reflection.TypeCache;
using ZENMETRA.Common.Utils.Serialization;
using Xunit;

[assembly: NResourceEnumTypes(typeof(PoolTextKey))]

namespace Teltevex.Web.Client.Registration.Tests
{
    /// <summary>
    /// PoolText.resx, read by the resource pool.
    /// </summary>
    internal class PoolText { }

    /// <summary>
    /// The base name and type tie each PoolTextKey member to the PoolText.resx key of the same
    /// name.
    /// </summary>
    [NLanguageResource("Teltevex.Web.Client.Registration.Tests.PoolText", typeof(PoolText))]
    internal enum PoolTextKey { Hello }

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
            // Dotted and dotless Turkish letters test text encoding, and 0, 255 and -1 test
            // integer edges.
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
            // The argument "Foo" fills the placeholder in the resource text.
            Assert.Equal("Type Foo cannot be found.", ResourceEnum.CannotFindTypeError.Translate(true, "Foo").Value);
        }

        /// <summary>
        /// Gives the pool no extension resources, connection string or tenant, only an app type and
        /// version 2.5.
        /// </summary>
        internal class PoolProvider : INLanguageResourcePoolProvider
        {
            public List<NLanguageResourceAssemblyInfo> GetExtensionResources() { return null; }
            public string GetConnectionString() { return null; }
            public string GetAppType() { return "Registration"; }
            public decimal? GetAppVersion() { return 2.5m; }
            public Guid? GetTenantId() { return null; }
        }

        [Fact]
        public void Resource_pool_translates_on_a_thread_of_another_culture()
        {
            // Once started, the pool answers every translation of its domain, so it gets its own.
            var domain = AppDomain.CreateDomain("pool", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // DoCallBack takes a static method, and the result comes back through the domain's
                // data slot.
                domain.DoCallBack(TranslateInPool);
                Assert.Equal("Hello", domain.GetData("translation"));
            }
            finally
            {
                // Unloading the domain discards its pool, so later tests do not translate through
                // it.
                AppDomain.Unload(domain);
            }
        }

        private static void TranslateInPool()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            NLanguageResourcePoolManager.Initialize(new PoolProvider());
            Thread.CurrentThread.CurrentCulture = new CultureInfo("tr-TR");
            AppDomain.CurrentDomain.SetData("translation", PoolTextKey.Hello.TranslateFromResourcePool(LanguageTypeEnum.English));
            Thread.CurrentThread.CurrentCulture = culture;
        }

        [Fact]
        public void String_wrappers_compare_by_text_sort_and_meet_null()
        {
            // NString converts from string literals and from null.
            NString a = "b", b = "b", none = null;
            Assert.True(a.Equals(b));
            // Distinct keeping one item shows that equal texts also give equal hash codes.
            Assert.Single(new[] { a, b }.Distinct());
            // Comparing with null works from either side without throwing.
            Assert.True(a != none && none == null && !(none == a));

            var list = new List<NString> { "b", "a" };
            list.Sort();
            Assert.Equal("a", (string)list[0]);
        }

#pragma warning disable CS0618 // NList is obsolete but still in use
        [Fact]
        public void Removing_a_missing_item_reports_nothing_removed()
        {
            // List<int> compares by reference, so a new empty list is never in the collection.
            var list = new NList<List<int>>();
            var events = 0;
            list.CollectionModified += (item, type) => events++;

            Assert.False(list.Remove(new List<int>()));
            Assert.Equal(0, events);
        }
#pragma warning restore CS0618

        /// <summary>
        /// Has one worker. Item 1 never returns by itself and sets Running when it starts, so the
        /// next item runs only if the consumer gives up the cancelled item.
        /// </summary>
        internal class Consumer : NConsumer<NConsumerItem<int>, int>
        {
            public readonly ManualResetEventSlim Running = new ManualResetEventSlim();
            protected override int NumberOfWorkers() { return 1; }
            protected override void ItemActionExecute(int data)
            {
                Running.Set();
                while (data == 1)
                    Thread.Sleep(10);
            }
            protected override void BeforeStart() { }
            protected override void AfterStart() { }
            protected override Lazy<string> SuccessfullyClosedTasksMsg() { return new Lazy<string>(() => "closed"); }
            protected override Lazy<string> UnknownExOccuredClosingTasksMsg() { return new Lazy<string>(() => "failed"); }
        }

        private static Task<TaskStatus> Queue(Consumer consumer, int data, CancellationToken? token = null)
        {
            var done = new TaskCompletionSource<TaskStatus>();
            // The callback gets the item's finished task, and its status completes the returned
            // task, so the test can wait on each item.
            consumer.AddData(data, token, t => done.SetResult(t.Status));
            return done.Task;
        }

        [Fact]
        public void Consumer_goes_on_after_an_item_is_cancelled()
        {
            using (var consumer = new Consumer())
            using (var cancel = new CancellationTokenSource())
            {
                consumer.Start();
                var endless = Queue(consumer, 1, cancel.Token);
                // Waits until the endless item is running, so the cancel hits a started item
                // rather than a queued one.
                Assert.True(consumer.Running.Wait(5000));
                cancel.Cancel();
                var next = Queue(consumer, 3);

                // The five-second limits make a hang fail the test instead of blocking the run.
                Assert.True(Task.WaitAll(new Task[] { endless, next }, 5000));
                Assert.Equal(TaskStatus.Canceled, endless.Result);
                Assert.Equal(TaskStatus.RanToCompletion, next.Result);
            }
        }

        internal class LoopSettings : NSettingsBase
        {
            /// <summary>
            /// A property of the class's own type, so loading the metadata must not recurse without
            /// end.
            /// </summary>
            public LoopSettings Next { get; set; }
        }

        [Fact]
        public void Settings_metadata_loads_for_a_type_with_a_property_of_its_own_type()
        {
            Assert.NotNull(NSettingsMetadata.GetSettingMetadata(typeof(LoopSettings)));
        }

        [Fact]
        public void Type_cache_answers_the_exact_type_asked_for()
        {
            // Given type arguments, the cache returns the closed type. Without them it returns the
            // open definition, named with its `1 arity suffix.
            Assert.Equal(typeof(List<int>), NTypeCache.GetFromCache("System.Collections.Generic.List`1", new[] { "System.Int32" }));
            Assert.Equal(typeof(List<>), NTypeCache.GetFromCache("System.Collections.Generic.List`1"));
        }

        [Fact]
        public void Distinct_by_key_can_be_enumerated_twice()
        {
            // Count and the comparison enumerate the same result twice, and both must see two
            // items.
            var distinct = new[] { 1, 2, 1 }.DistinctBy(x => x);
            Assert.Equal(2, distinct.Count());
            Assert.Equal(new[] { 1, 2 }, distinct);
        }
    }
}
