/*
 * Checks acquired samples and the acquisition context through the host. It covers how present and
 * missing samples are built, which times and sets they refuse, and which sample fields reach
 * storage depending on the connector. It also checks how errors and warnings reported during
 * acquisition are handled, and how the obsolete time calls behave. Each test builds its own
 * connectors and series on the host and drives them with AcquireUntil, so the only shared setup is
 * the host field.
 */
using System.Diagnostics;
using FendaVia.Em2s.TimeSeries;
using static FendaVia.Em2s.Tests.TestHost;

namespace FendaVia.Em2s.Tests;

/// <summary>
/// Jobs 12 and 13: acquired samples, the reports of the acquisition context, and the older calls.
/// </summary>
public class AcquiredSampleTests
{
    /// <summary>
    /// xUnit creates a new class instance for each test, so each test starts from an empty host.
    /// </summary>
    private readonly TestHost host = new();

    [Fact]
    public void AcquiredSamplesHoldTheirValueOrAreMissing()
    {
        var sample = new DataConnectorAcquiredDataSample<double>(Local(1, 10), 2.5);
        // A missing sample still carries the validity and quality it was given; here that is not
        // valid and of bad quality.
        var missing = DataConnectorAcquiredDataSample<double>.CreateMissing(Local(1, 11), false, DataSampleQuality.Bad);
        var series = this.host.NewSeries(this.host.NewConnector(), "Power");

        // The set takes its Source from the series, as the Assert.Same below checks.
        var samples = DataConnectorAcquiredDataSamples.Create(series, [sample, missing]);

        Assert.Equal(2.5, sample.Value);
        Assert.Equal((true, false, DataSampleQuality.Bad), (missing.IsMissing, missing.IsValid, missing.Quality));
        // Reading Value of a missing sample throws, so callers must test IsMissing first.
        Assert.Throws<InvalidOperationException>(() => missing.Value);
        Assert.Equal([sample, missing], samples);
        Assert.Same(series.Source, samples.Source);
        Assert.Contains("=> Missing", missing.ToString());
        Assert.Contains("2.5", sample.ToString());
    }

    [Fact]
    public void AcquiredSamplesRefuseUtcTimesFractionsOfASecondAndEmptySets()
    {
        var series = this.host.NewSeries(this.host.NewConnector(), "Power");

        // A connector must hand over local times: a UTC time is refused when the sample is built.
        Assert.Throws<ArgumentException>(() => new DataConnectorAcquiredDataSample<double>(Utc(1, 10), 1));
        // Only whole seconds are accepted, so a time 5 milliseconds past the minute throws.
        Assert.Throws<ArgumentException>(() => DataConnectorAcquiredDataSample<double>.CreateMissing(Local(1, 10).AddMilliseconds(5)));
        // A set with no sample is refused with an out-of-range error rather than being stored as
        // empty.
        Assert.Throws<ArgumentOutOfRangeException>(() => DataConnectorAcquiredDataSamples.Create(series, []));
    }

    [Fact]
    public void SampleFieldsReachTheStoredSampleOnlyWhereTheConnectorPropagatesThem()
    {
        var updated = Utc(1, 10, 5);
        // A local function is used so that each series gets its own sample instance with identical
        // fields.
        DataConnectorAcquiredDataSample<double> Full() => new(Local(1, 10), 2, false, true, DataSampleStatus.Computed, DataSampleQuality.Bad, [new("origin", "plc")], updated);
        var propagating = this.host.NewConnector();
        propagating.Propagates = true;
        var withFields = this.host.NewSeries(propagating, "With", Full());
        var plain = this.host.NewConnector();
        var withoutFields = this.host.NewSeries(plain, "Without", Full());
        ((TestSource)withFields.Source).DataScale = 3;

        this.host.AcquireUntil(propagating, Utc(1, 12), withFields);
        this.host.AcquireUntil(plain, Utc(1, 12), withoutFields);

        // NewConnector without a time zone takes local times as UTC, so the sample from Local(1,
        // 10) is read at Utc(1, 10); its value is 2 × DataScale 3 = 6.
        var with = withFields.GetDataSampleAsync(new InstantTimeSeriesQuery(Utc(1, 10))).Result!;
        Assert.Equal((6.0, false, true, DataSampleStatus.Computed, DataSampleQuality.Bad, updated), (with.Value, with.IsValid, with.IsIgnored, with.Status, with.Quality, with.UpdatedTime));
        Assert.Equal("plc", with.Tags["origin"]);
        var without = withoutFields.GetDataSampleAsync(new InstantTimeSeriesQuery(Utc(1, 10))).Result!;
        // Without propagation, the status and quality fall back to Raw and Good, the ignored flag
        // is dropped and the tags are empty.
        Assert.Equal((false, false, DataSampleStatus.Raw, DataSampleQuality.Good), (without.IsValid, without.IsIgnored, without.Status, without.Quality));
        Assert.Empty(without.Tags);
        // The stored update time is not the sample's own; it only needs to be later than it.
        Assert.True(without.UpdatedTime > updated);
    }

    [Fact]
    public void ContextRefusesASecondErrorForASeriesAndASeriesOutsideTheAcquisition()
    {
        var connector = this.host.NewConnector();
        var series = this.host.NewSeries(connector, "Power", Sample(Local(1, 10), 1));
        var outside = this.host.NewSeries(connector, "Outside");
        var refused = new List<Exception?>();
        connector.Acquiring = context =>
        {
            // The first error for a series is accepted; the results then list that series as
            // faulted, and the status becomes Warning.
            context.ReportError(series, new TimeoutException());
            // Record.Exception returns null when nothing is thrown, and Assert.IsType then fails,
            // so each refused report must throw an ArgumentException.
            refused.Add(Record.Exception(() => context.ReportError(series, new TimeoutException())));
            refused.Add(Record.Exception(() => context.ReportError(outside, new TimeoutException())));
        };

        var results = this.host.AcquireUntil(connector, Utc(1, 12), series);

        Assert.All(refused, exception => Assert.IsType<ArgumentException>(exception));
        Assert.IsType<TimeoutException>(Assert.Single(results.FaultedTimeSeries).Exception);
        Assert.Equal(ConnectorStatus.Warning, connector.Status);
    }

    [Fact]
    public void WarningWithoutArgumentsKeepsItsBracesAndOneWithArgumentsIsFormatted()
    {
        var trace = new StringWriter();
        var connector = this.host.NewConnector();
        connector.Trace = new TraceSource("Test", SourceLevels.All) { Listeners = { new TextWriterTraceListener(trace) } };
        connector.Acquiring = context =>
        {
            // Without arguments the text is not formatted, so the braces stay and no format
            // exception arises.
            context.ReportWarning("Tag {plc} kept");
            context.ReportWarning("Value {0} out of range", 42);
        };

        this.host.AcquireUntil(connector, Utc(1, 12), this.host.NewSeries(connector, "Power", Sample(Local(1, 10), 1)));

        // The listener writes through to the StringWriter only once flushed, so the text is read
        // after Flush.
        connector.Trace.Flush();
        Assert.Contains(" - Tag {plc} kept", trace.ToString());
        Assert.Contains(" - Value 42 out of range", trace.ToString());
    }

#pragma warning disable CS0618 // The older calls are obsolete but still offered.
    [Fact]
    public void ConvertTimeToUtcUsesTheTimeZoneOrTakesTheTimeAsUtc()
    {
        // With Paris one hour ahead of UTC here, local 10:00 gives 09:00 UTC.
        Assert.Equal(Utc(1, 9), this.host.NewConnector("Europe/Paris").ConvertTimeToUtc(Local(1, 10)));
        // A local time in the daylight-saving gap has no UTC time, so null is returned.
        Assert.Null(this.host.NewConnector("Europe/Paris").ConvertTimeToUtc(Local(31, 2, 30)));
        // Without a time zone the local time is taken as UTC unchanged.
        Assert.Equal(Utc(1, 10), this.host.NewConnector().ConvertTimeToUtc(Local(1, 10)));
    }

    [Fact]
    public void SetLastAcquisitionEndTimeTakesAUtcTimeOnly()
    {
        var connector = this.host.NewConnector();

        connector.SetLastAcquisitionEndTime(Utc(1, 12));

        Assert.Equal(Utc(1, 12), connector.LastAcquisitionEndTime);
        // A local time is refused, and the end time set before is kept.
        Assert.Throws<ArgumentException>(() => connector.SetLastAcquisitionEndTime(Local(1, 12)));
        Assert.Equal(Utc(1, 12), connector.LastAcquisitionEndTime);
    }
#pragma warning restore CS0618
}
