/*
 * Checks what a series reports about its acquisition, which sources belong to a connector, and the
 * warnings and errors a source gives when validated. Acquisition information pairs the connector
 * and the series with the time of the last stored value and its distance to the query time.
 * Validation writes its findings into a ValidationContext, whose Errors the tests inspect.
 */
using FendaVia.Em2s.Entities;
using FendaVia.Em2s.ExecutionHost;
using FendaVia.Em2s.TimeSeries;
using Microsoft.Extensions.DependencyInjection;
using static FendaVia.Em2s.Tests.TestHost;

namespace FendaVia.Em2s.Tests;

/// <summary>
/// Jobs 9, 10 and 11: acquisition information, the sources of a connector, and the validation of a source.
/// </summary>
public class SourceTests
{
    private readonly TestHost host = new();

    [Fact]
    public void AcquisitionInformationGivesTheConnectorTheLastReceivedTimeAndTheDelay()
    {
        var connector = this.host.NewConnector();
        var series = this.host.NewSeries(connector, "Power");
        series.SaveDataSamplesAsync([DataSample.Create(Utc(1, 9), 1.0)]).Wait();

        var information = series.GetAcquisitionInformation(new AcquisitionInformationQuery(Utc(1, 12)));

        Assert.Same(connector, information.DataConnector);
        Assert.Same(series, information.TimeSeries);
        Assert.Equal(Utc(1, 9), information.TimeOfLastReceivedValue);
        // Last value at 09:00 and query at 12:00 give a delay of three hours.
        Assert.Equal(TimeSpan.FromHours(3), information.Delay);
    }

    [Fact]
    public void AcquisitionInformationIsNullWithoutAConnectorAndTheDelayNeverNegative()
    {
        var connector = this.host.NewConnector();
        var ahead = this.host.NewSeries(connector, "Ahead");
        ahead.SaveDataSamplesAsync([DataSample.Create(Utc(1, 13), 1.0)]).Wait();
        var query = new AcquisitionInformationQuery(Utc(1, 12));

        // A value at 13:00 lies after the 12:00 query, and the delay is clamped to zero rather
        // than going negative.
        Assert.Equal(TimeSpan.Zero, ahead.GetAcquisitionInformation(query).Delay);
        // A series with no stored value still gets information, but with no delay.
        Assert.Null(this.host.NewSeries(connector, "Empty").GetAcquisitionInformation(query).Delay);
        // A series whose source has no connector, or with no source at all, gets no information.
        Assert.Null(new ScalarTimeSeries { Source = new NoneDataConnectorSource() }.GetAcquisitionInformation(query));
        Assert.Null(new ScalarTimeSeries().GetAcquisitionInformation(query));
    }

    [Fact]
    public void ConnectorSourcesAreThoseBoundToItAlone()
    {
        var connector = this.host.NewConnector();
        var power = this.host.NewSeries(connector, "Power");
        var flow = this.host.NewSeries(connector, "Flow");
        this.host.NewSeries(this.host.NewConnector(), "Other");
        connector.Save(this.host.Services.GetRequiredService<IEntitySavingContext>());

        // Only the two series built on this connector come back, in the order they were created;
        // the series of the second connector is left out.
        var sources = connector.GetTimeSeriesSources(this.host.Context.EntityStore);

        Assert.Equal([power, flow], sources.Select(source => source.TimeSeries));
    }

    [Fact]
    public void ZeroDataScaleIsAWarningOnThatProperty()
    {
        var source = new TestSource(this.host.NewConnector()) { DataScale = 0 };
        var context = new ValidationContext();

        // The cast picks the validation overload for plain objects; the unit test below uses the
        // other one.
        source.Validate((IObjectValidationContext)context);

        var warning = Assert.IsType<PropertyObjectValidationError>(Assert.Single(context.Errors));
        Assert.Equal((ObjectValidationErrorType.Warning, nameof(source.DataScale)), (warning.Type, warning.PropertyName));
        Assert.Contains("Data scale", warning.Message);
    }

    [Fact]
    public void DataUnitIsCheckedAgainstTheQuantityOfTheSeries()
    {
        var watt = new Unit("W", "Power", 1);
        // Four cases: no quantity, a quantity without a unit, a unit of another kind than the
        // quantity's, and a unit of the same kind with another factor.
        var cases = new (Quantity? Quantity, Unit Unit)[] { (null, watt), (new Quantity { Name = "Power" }, watt), (new Quantity { Unit = watt }, new Unit("m", "Length", 1)), (new Quantity { Unit = watt }, new Unit("kW", "Power", 1000)) };

        var errors = cases.Select(@case =>
        {
            var series = this.host.NewSeries(this.host.NewConnector(), "Power");
            // The null-forgiving operator lets the first case store no quantity at all.
            series.Quantity = @case.Quantity!;
            ((TestSource)series.Source).DataUnit = @case.Unit;
            var context = new ValidationContext();
            ((TestSource)series.Source).Validate((IConfigurationVersionObjectValidationContext)context);
            return context.Errors;
        }).ToList();

        var noQuantity = Assert.IsType<PropertyObjectValidationError>(Assert.Single(errors[0]));
        Assert.Equal((ObjectValidationErrorType.Error, "Quantity"), (noQuantity.Type, noQuantity.PropertyName));
        // A quantity with no unit is an error, a length unit against a power quantity only a
        // warning, and kW against W passes, as they share the kind.
        Assert.Equal(ObjectValidationErrorType.Error, Assert.Single(errors[1]).Type);
        Assert.Equal(ObjectValidationErrorType.Warning, Assert.Single(errors[2]).Type);
        Assert.Empty(errors[3]);
    }
}
