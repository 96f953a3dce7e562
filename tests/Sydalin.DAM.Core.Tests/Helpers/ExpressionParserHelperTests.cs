using System;
using System.IO;
using Common.Core.Helpers;
using Common.Core.Managers;
using Common.Infrastructure.Interfaces;
using DBCoreWinWrapper;
using Prism.Events;
using Sydalin.DAM.Core;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Infrastructure.Interfaces;
using Xunit;

namespace Sydalin.DAM.Tests.Helpers
{
    public class ExpressionParserHelperTests
    {
        private const long Day = 24 * 60 * 60;

        [Fact]
        public void DefaultSmartFiltersBecomeQueriesWithTheDateWorkedOut()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                using (var reactor = new DBReactorWrapper(1))
                {
                    // The catalog's default smart filters come from the database; DBContext only reads
                    // their conditions, so no catalog is opened through it.
                    reactor.Open(Path.Combine(folder, "catalog.db"), Path.Combine(folder, "preview.db"));
                    reactor.InitializeOpenedCatalog();
                    var context = new DBContext(new DAMController(new TaskManager()), new DAMCatalogPathsProvider(),
                        new RuntimeInfoProvider(new Version(1, 0)), new CatalogsHistoryManager(new EventAggregator()));

                    var before = DateTimeHelper.GetTimeStamp();
                    var recent = context.GetSmartFilterQuery(reactor.GetSmartFilter(DefaultSmartFiltersEnum.RecentEdits)).GetFilterExpression();
                    var after = DateTimeHelper.GetTimeStamp();
                    var onThisDay = context.GetSmartFilterQuery(reactor.GetSmartFilter(DefaultSmartFiltersEnum.OnThisDay)).GetFilterExpression();

                    const string prefix = "(Trash = false AND IsLost = false AND EditDate > ";
                    Assert.StartsWith(prefix, recent);
                    Assert.InRange(long.Parse(recent.Substring(prefix.Length).TrimEnd(')')), before - 30 * Day, after - 30 * Day);
                    Assert.Equal("(Trash = false AND IsLost = false) AND (CaptureMonthDay = CurrentMonthDay AND CaptureYear <> CurrentYear)", onThisDay);
                    Assert.Null(context.GetSmartFilterQuery(reactor.GetSmartFilter(DefaultSmartFiltersEnum.Search)));
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void EveryBlockIsEvaluatedAndIdenticalCopiesTogether()
        {
            var midnight = new DateTimeOffset(DateTime.UtcNow.Date).ToUnixTimeSeconds();

            var parsed = ExpressionParserHelper.ParseFilterConditions(
                "a > $MAT_FUNCTION[dayInterval*2] AND b < $MAT_FUNCTION[currentDate-currentDayInterval] OR c > $MAT_FUNCTION[dayInterval*2]");

            var parts = parsed.Split(' ');
            Assert.Equal("a > 172800 AND b < " + parts[6] + " OR c > 172800", parsed);
            // currentDate and currentDayInterval are read a moment apart, so a second may tick between them.
            Assert.InRange(long.Parse(parts[6]), midnight - 1, midnight);
        }

        [Fact]
        public void AnUnmatchedBlockIsLeftAsItIsAndBadArithmeticThrows()
        {
            Assert.Equal("Rating > 2", ExpressionParserHelper.ParseFilterConditions("Rating > 2"));
            Assert.Equal("x > 4 AND y > $MAT_FUNCTION[2+2",
                ExpressionParserHelper.ParseFilterConditions("x > $MAT_FUNCTION[2+2] AND y > $MAT_FUNCTION[2+2"));
            Assert.ThrowsAny<Exception>(() => ExpressionParserHelper.ParseFilterConditions("x > $MAT_FUNCTION[2+]"));
        }
    }
}
