/*
 * Checks the configuration defaults of connectors and first-acquisition strategies, how the host
 * options choose a strategy, and the rules each strategy applies to the times it is given. The
 * absolute strategy returns a fixed start and the relative one the end minus its span. Both
 * strategies refuse times that are not UTC or that hold a fraction of a second.
 */
using System.ComponentModel.DataAnnotations;

namespace FendaVia.Em2s.Tests;

/// <summary>
/// Jobs 6 and 7: the configuration section and the first-acquisition strategies.
/// </summary>
public class ConfigurationTests
{
    [Fact]
    public void NewConnectorAndStrategiesTakeTheirDefaultsFromTheConfigurationFile()
    {
        // The section is read from the test project's configuration, so the values asserted below
        // must agree with that file.
        var configured = ConnectorsSection.Current!.GlobalDataConnectorsSettings;

        Assert.Equal(TimeSpan.FromMinutes(90), new TestDataConnector().WarningPeriodMissingData);
        Assert.Equal(new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc), new AbsoluteDataConnectorFirstAcquisitionStrategy().StartTime);
        Assert.Equal(TimeSpan.FromDays(2), new RelativeDataConnectorFirstAcquisitionStrategy().TimeSpan);
        var strategy = Assert.IsType<RelativeDataConnectorFirstAcquisitionStrategy>(configured.DefaultFirstAcquisitionStrategy.Get());
        Assert.Equal(TimeSpan.FromDays(2), strategy.TimeSpan);
    }

    [Fact]
    public void StrategyElementWithoutTypeBuildsTheAbsoluteStrategyFromItsUtcDefault()
    {
        // An element with no type falls back to the absolute strategy, whose start is the smallest
        // DateTime marked as UTC.
        var strategy = Assert.IsType<AbsoluteDataConnectorFirstAcquisitionStrategy>(new DataConnectorFirstAcquisitionStrategyElement().Get());

        Assert.Equal(DateTime.MinValue, strategy.StartTime);
        Assert.Equal(DateTimeKind.Utc, strategy.StartTime.Kind);
    }

    [Fact]
    public void ConnectorTakesTheFirstAcquisitionStrategyThatTheOptionsName()
    {
        var host = new TestHost(options =>
        {
            options.DefaultAcquisitionStrategy = DataConnectorAcquisitionStrategy.Absolute;
            // This time carries 600 milliseconds and no kind; being past the half second, it
            // rounds up to 10:00:01.
            options.AbsoluteAcquisitionDate = new DateTime(2024, 5, 1, 10, 0, 0, 600);
        });

        var strategy = Assert.IsType<AbsoluteDataConnectorFirstAcquisitionStrategy>(host.NewConnector().FirstAcquisitionStrategy);

        // An unspecified time is taken as UTC, unshifted, and rounded to the second.
        Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 1, DateTimeKind.Utc), strategy.StartTime);
        Assert.Equal(DateTimeKind.Utc, strategy.StartTime.Kind);
    }

    [Fact]
    public void OptionsNameTheRelativeStrategyByDefaultAndAConnectorWithoutServicesHasNone()
    {
        // 5.0001 hours is 18000.36 seconds; the assertion below expects exactly five hours, so the
        // fraction of a second is dropped.
        var options = new FirstAcquisitionDataConnectorOptions { RelativeAcquisitionTimeSpan = TimeSpan.FromHours(5.0001) };

        var strategy = Assert.IsType<RelativeDataConnectorFirstAcquisitionStrategy>(options.GetFirstAcquisitionStrategy());

        Assert.Equal(TimeSpan.FromHours(5), strategy.TimeSpan);
        // Unlike the host's connectors, this one is built with no service provider, and its
        // strategy stays null.
        Assert.Null(new TestDataConnector().FirstAcquisitionStrategy);
    }

    [Fact]
    public void AbsoluteStrategyGivesItsStartTimeWhateverTheEnd()
    {
        var strategy = new AbsoluteDataConnectorFirstAcquisitionStrategy { StartTime = TestHost.Utc(1, 8) };

        // The end is ignored: an end long after the start and one before it both give 08:00.
        Assert.Equal(TestHost.Utc(1, 8), strategy.GetStartTime(TestHost.Utc(20, 10)));
        Assert.Equal(TestHost.Utc(1, 8), strategy.GetStartTime(TestHost.Utc(1, 0)));
    }

    [Fact]
    public void RelativeStrategyGivesTheEndMinusItsSpan()
    {
        var strategy = new RelativeDataConnectorFirstAcquisitionStrategy { TimeSpan = TimeSpan.FromHours(2) };

        Assert.Equal(TestHost.Utc(1, 8), strategy.GetStartTime(TestHost.Utc(1, 10)));
    }

    [Fact]
    public void StrategiesRefuseTimesThatAreNotUtcOrHoldAFractionOfASecond()
    {
        var absolute = new AbsoluteDataConnectorFirstAcquisitionStrategy();

        // Local builds times of unspecified kind, so these calls are refused as not UTC; a single
        // extra millisecond is refused as well.
        Assert.Throws<ArgumentException>(() => absolute.StartTime = TestHost.Local(1, 8));
        Assert.Throws<ArgumentException>(() => absolute.StartTime = TestHost.Utc(1, 8).AddMilliseconds(1));
        Assert.Throws<ArgumentException>(() => absolute.GetStartTime(TestHost.Local(1, 8)));
        Assert.Throws<ArgumentException>(() => new RelativeDataConnectorFirstAcquisitionStrategy().GetStartTime(TestHost.Utc(1, 8).AddMilliseconds(1)));
    }

    [Fact]
    public void RelativeSpanMustBeAboveZero()
    {
        var strategy = new RelativeDataConnectorFirstAcquisitionStrategy { TimeSpan = TimeSpan.Zero };

        // A zero span passes the setter and is caught only by data-annotation validation; one
        // second is enough to pass.
        Assert.False(Validator.TryValidateObject(strategy, new ValidationContext(strategy), null, validateAllProperties: true));
        strategy.TimeSpan = TimeSpan.FromSeconds(1);
        Assert.True(Validator.TryValidateObject(strategy, new ValidationContext(strategy), null, validateAllProperties: true));
    }
}
