using System;
using System.Collections.Generic;

namespace FendaVia.Em2s.Alarms
{
    /// <summary>
    /// Level of an alarm.
    /// </summary>
    public enum AlarmLevel
    {
        /// <summary>
        /// Information.
        /// </summary>
        Information,

        /// <summary>
        /// Warning.
        /// </summary>
        Warning,

        /// <summary>
        /// Critical.
        /// </summary>
        Critical,
    }

    /// <summary>
    /// Definition of an alarm.
    /// </summary>
    public sealed class Alarm
    {
        private Alarm(Guid id, LocalizableString referential, LocalizableString name, AlarmLevel alarmLevel, LocalizableString description)
        {
            this.Id = id;
            this.Referential = referential;
            this.Name = name;
            this.AlarmLevel = alarmLevel;
            this.Description = description;
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        public Guid Id { get; }

        /// <summary>
        /// Gets the referential the alarm belongs to.
        /// </summary>
        public LocalizableString Referential { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public LocalizableString Name { get; }

        /// <summary>
        /// Gets the level.
        /// </summary>
        public AlarmLevel AlarmLevel { get; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public LocalizableString Description { get; }

        /// <summary>
        /// Creates an alarm definition.
        /// </summary>
        public static Alarm Create(Guid id, LocalizableString referential, LocalizableString name, AlarmLevel alarmLevel, LocalizableString description)
        {
            ValidationHelper.IsNotNull(referential, nameof(referential));
            ValidationHelper.IsNotNull(name, nameof(name));

            return new Alarm(id, referential, name, alarmLevel, description);
        }
    }

    /// <summary>
    /// Options of the alarm manager: the alarms it knows.
    /// </summary>
    public sealed class AlarmManagerOptions
    {
        /// <summary>
        /// Gets the known alarms.
        /// </summary>
        public IList<Alarm> Alarms { get; } = new List<Alarm>();
    }

    /// <summary>
    /// Which alarm samples to delete.
    /// </summary>
    public sealed class DeleteAlarmSampleCriteria
    {
        /// <summary>
        /// Gets the alarms whose samples are deleted.
        /// </summary>
        public ICollection<Alarm> Alarms { get; } = new List<Alarm>();
    }

    /// <summary>
    /// Raises and deletes alarms; implemented by the alarm service of the program.
    /// </summary>
    public interface IAlarmManager
    {
        /// <summary>
        /// Raises <paramref name="alarm"/> at <paramref name="time"/>.
        /// </summary>
        void Raise(Alarm alarm, DateTime time);

        /// <summary>
        /// Deletes the alarm samples that <paramref name="criteria"/> selects.
        /// </summary>
        void Delete(DeleteAlarmSampleCriteria criteria);
    }
}
