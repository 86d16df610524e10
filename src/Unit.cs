using System;

namespace FendaVia.Em2s
{
    /// <summary>
    /// A unit of measure, defined by its dimension and its factor to the base unit of that dimension.
    /// </summary>
    public sealed class Unit : EntityBase
    {
        private readonly double factor;

        /// <summary>
        /// Initializes a new instance of the <see cref="Unit"/> class.
        /// </summary>
        /// <param name="name">Name of the unit, such as kW.</param>
        /// <param name="dimension">Dimension of the unit, such as power.</param>
        /// <param name="factor">Factor to the base unit of the dimension, such as 1000 for kW.</param>
        public Unit(string name, string dimension, double factor)
            : base(name)
        {
            ValidationHelper.IsNotNullOrWhiteSpace(dimension, nameof(dimension));

            this.Dimension = dimension;
            this.factor = factor;
        }

        /// <summary>
        /// Gets the dimension of the unit.
        /// </summary>
        public string Dimension { get; }

        /// <summary>
        /// Converts <paramref name="value"/> from this unit to <paramref name="target"/>, of the same dimension.
        /// </summary>
        public double ConvertTo(double value, Unit target)
        {
            ValidationHelper.IsNotNull(target, nameof(target));

            if (target.Dimension != this.Dimension)
            {
                throw new ArgumentException(null, nameof(target));
            }

            return value * this.factor / target.factor;
        }
    }

    /// <summary>
    /// A physical quantity and its unit.
    /// </summary>
    public sealed class Quantity : EntityBase
    {
        /// <summary>
        /// Gets or sets the unit of the quantity.
        /// </summary>
        public Unit Unit { get; set; }
    }

    /// <summary>
    /// Gives the standard quantities of the system; implemented by the program.
    /// </summary>
    public interface IStandardQuantityService
    {
        /// <summary>
        /// Gets the standard quantity <paramref name="quantity"/>.
        /// </summary>
        Quantity GetStandardQuantity(TimeSeries.SystemQuantities quantity);
    }
}
