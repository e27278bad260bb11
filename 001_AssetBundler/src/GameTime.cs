using System;
using System.Globalization;
using System.Linq;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using Newtonsoft.Json;
using Newtonsoft.Json.Utilities;

/// <summary>
/// <para>Represents an instant in time, typically expressed as a date and time of day.</para>
/// </summary>
[JsonConverter(typeof(GameTimeConverter))]
public struct GameTime : IComparable, IComparable<GameTime>, IEquatable<GameTime>
{
    /// <summary>
    /// Shared by every GameTime. The constructor expresses each value in baseTime's offset, so
    /// changing BaseTime only affects values built afterwards.
    /// </summary>
    static DateTimeOffset baseTime;
    /// <summary>
    /// The difference between the server base time and the device's UTC clock at the moment
    /// BaseTime was set; zero until then.
    /// </summary>
    static TimeSpan baseTimeGap;
    #region Set

    public GameTime(DateTimeOffset time) : this()
    {
        // Copies the wall-clock fields without the offset. Sub-millisecond ticks are dropped here,
        // so every GameTime holds whole milliseconds.
        var dt = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second, time.Millisecond, DateTimeKind.Unspecified);
        // Shifts the wall clock by the offset difference and attaches the base offset, so the
        // instant stays the same. Example: 12:00 at +09:00 with a base offset of +00:00 becomes
        // 03:00 at +00:00. Before BaseTime is set its offset is zero, so values come out in UTC.
        this.DateTimeOffset = new DateTimeOffset(dt - (time.Offset - baseTime.Offset), baseTime.Offset);
    }//public GameTime( DateTimeOffset time )

    #endregion

    #region Object Override

    // <summary>
    // <para>Returns true if value is equal to this instance.  Otherwise,
    // returns false.</para>
    // </summary>
    //
    // <param name='value'>
    // <para>The object to test for equality</para>
    // </param>
    //
    public override bool Equals( object obj )
    {
        // DateTimeOffset.Equals compares UTC instants, so offsets need not match; any
        // non-GameTime, including null, is unequal.
        if( obj is GameTime )
            return ( ( GameTime )obj ).DateTimeOffset.Equals( DateTimeOffset );
        else
            return false;
    }//public override bool Equals( object obj )

    // <summary>
    // <para> Returns the hash code for this instance.</para>
    // </summary>
    //
    public override int GetHashCode()
    {
        // Hashes the UTC instant, which keeps it consistent with Equals.
        return DateTimeOffset.GetHashCode();
    }//public override int GetHashCode()

    // <summary>
    // <para>Returns a string representation of the value of current instance.</para>
    // </summary>
    //
    // <returns>
    // <para>String
    // Returns the string representation of the value of the current instance.</para>
    // </returns>
    //
    public override string ToString()
    {
        // Uses the current culture's default format; this is also the text GameTimeConverter
        // writes to JSON.
        return DateTimeOffset.ToString();
    }//public override string ToString()

    #endregion//Object Override

    #region IComparable

    // <summary>
    // <para>Compares this instance to the specified value and indicates
    // whether this instance precedes, follows, or appears in the same position
    // in the sort order as the specified value.</para>
    // </summary>
    //
    // <param name='value'>
    // <para>An object to compare to this instance</para>
    // </param>
    //
    // <returns>
    // <para>One of the following values according to the conditions in the
    // description</para>
    // </returns>
    //
    int IComparable.CompareTo( object obj )
    {
		// A null object sorts before any GameTime.
		if( obj == null )
			return 1;

        // Any other type throws rather than being compared.
        if( obj is GameTime == false )
            throw new ArgumentException( "MustBeGameTime" );

        return DateTimeOffset.CompareTo( ( ( GameTime )obj ).DateTimeOffset );
    }//virtual int IComparable.CompareTo( object obj )

    #endregion//IComparable

    #region Public Properties

    /// <summary>
    /// The base time the game clock is aligned to.
    /// </summary>
    public static DateTimeOffset BaseTime
    {
        get
        { return baseTime; }
        set
        {
            // Setting BaseTime measures the gap again against the device clock at this moment.
            baseTime = value;
            // Example: a base of 10:00:05Z set while the device UTC clock reads 10:00:00 gives a
            // gap of +5 seconds.
            baseTimeGap = baseTime.ToUniversalTime() - DateTimeOffset.UtcNow;
        }
    }

    public static TimeSpan BaseTimeGap
    {
        get
        { return baseTimeGap; }
    }

    /// <summary>
    /// Device time plus the gap captured when BaseTime was set, so Now moves with the device clock
    /// from then on; a change to the device clock shows up in Now until BaseTime is set again.
    /// </summary>
    public static GameTime Now
    {
        get
        { return new GameTime( DateTimeOffset.Now + baseTimeGap ); }
    }

    #endregion//Public Properties

    #region Public Methods

    public static GameTime Parse( string s )
    {
        // The server's form "yyyy-MM-dd HH:mm:ss zzz" reads the same in every culture. Any other
        // text, as ToString writes it, DateTimeOffset.Parse reads with the current culture and
        // throws on null or unreadable text. Text without an offset is taken as device local time
        // before it is converted to the base offset.
        DateTimeOffset server;
        if( DateTimeOffset.TryParseExact( s, "yyyy-MM-dd HH:mm:ss zzz", CultureInfo.InvariantCulture, DateTimeStyles.None, out server ) )
            return new GameTime( server );
        return new GameTime( DateTimeOffset.Parse( s ) );
    }

    /// <summary>
    /// Compares the value of this instance to a specified <see cref="GameTime"/> value and
    /// indicates whether this instance is earlier than, the same as,
    /// or later than the specified value.
    /// </summary>
    /// <param name="t1">The first object to compare</param>
    /// <param name="t2">The second object to compate</param>
    /// <returns></returns>
    public static int Compare( GameTime t1, GameTime t2 )
    {
        // Orders by UTC instant, ignoring offsets.
        return DateTimeOffset.Compare( t1.DateTimeOffset, t2.DateTimeOffset );
    }

    #endregion

    #region Properties and Indexers

    /// <summary>
    /// Gets the <see cref="T:System.DateTimeOffset" /> value held by the current <see cref="GameTime"/> object.
    /// </summary>
    public DateTimeOffset DateTimeOffset { get; private set; }

    public DateTime Date
    {
        // Date and the component properties below read the wall clock in the offset the value was
        // built with (the base offset at construction), not in the device's local zone.
        get
        { return this.DateTimeOffset.Date; }
    }

    /// <summary>
    /// Gets the hour component of the time represented by the current <see cref="GameTime"/> object.
    /// </summary>
    public int Hour
    {
        get
        { return this.DateTimeOffset.Hour; }
    }

    /// <summary>
    /// Gets the day-of-month component of the date represented by this instance.
    /// </summary>
    public int Day
    {
        get
        { return this.DateTimeOffset.Day; }
    }

    /// <summary>
    /// Gets the milliseconds component of the time represented by the current <see cref="GameTime" /> object.
    /// </summary>
    public int Millisecond
    {
        get
        { return this.DateTimeOffset.Millisecond; }
    }

    /// <summary>
    /// Gets the minutes component of the time represented by the current <see cref="GameTime"/> object.
    /// </summary>
    public int Minute
    {
        get
        { return this.DateTimeOffset.Minute; }
    }

    /// <summary>
    /// Gets the month component of the date represented by the current <see cref="GameTime" /> object.
    /// </summary>
    public int Month
    {
        get
        { return this.DateTimeOffset.Month; }
    }

    /// <summary>
    /// Gets the offset from the Coordinated Universal Time (UTC) for this instance. 
    /// </summary>
    public TimeSpan Offset
    {
        get
        { return this.DateTimeOffset.Offset; }
    }

    /// <summary>
    /// Gets the seconds component of the time represented by the current <see cref="GameTime"/> object.
    /// </summary>
    public int Second
    {
        get
        { return this.DateTimeOffset.Second; }
    }

    /// <summary>
    /// Gets the number of ticks that represent the date and time of the <see cref="GameTime" /> object
    /// in clock time.
    /// </summary>
    public long Ticks
    {
        // Counts the wall clock in that offset, not UTC, so two equal instants in different
        // offsets have different Ticks.
        get
        { return this.DateTimeOffset.Ticks; }
    }

    /// <summary>
    /// Gets the year component of the date represented by the current <see cref="GameTime"/> object.
    /// </summary>
    public int Year
    {
        get
        { return this.DateTimeOffset.Year; }
    }

    #endregion Properties and Indexers

    #region Methods

    /// <summary>
    /// Adds a specified time interval to the current <see cref="GameTime"/> object.
    /// </summary>
    /// <param name="timeSpan"></param>
    /// <returns></returns>
    public GameTime Add( TimeSpan timeSpan )
    {
        // Every arithmetic result is rebuilt through the constructor, so it takes the current base
        // offset and is cut to whole milliseconds.
        return new GameTime( this.DateTimeOffset.Add( timeSpan ) );
    }

    /// <summary>
    /// Adds the value of this instance to the specified number of whole and fractional days.
    /// </summary>
    /// <param name="days"></param>
    /// <returns></returns>
    public GameTime AddDays( double days )
    {
        return new GameTime( this.DateTimeOffset.AddDays( days ) );
    }

    /// <summary>
    /// Adds a specified number of hours to the value of the current <see cref="GameTime"/> object.
    /// </summary>
    /// <param name="hours"></param>
    /// <returns></returns>
    public GameTime AddHours( double hours )
    {
        return new GameTime( this.DateTimeOffset.AddHours( hours ) );
    }

    /// <summary>
    /// Adds a specified number of milliseconds to the value of the current <see cref="GameTime"/> object.
    /// </summary>
    /// <param name="milliseconds">The number of milliseconds to add to this instance</param>
    /// <returns>
    /// The current <see cref="GameTime"/> object with the number of milliseconds added.
    /// </returns>
    public GameTime AddMilliseconds( double milliseconds )
    {
        return new GameTime( this.DateTimeOffset.AddMilliseconds( milliseconds ) );
    }

    /// <summary>
    /// Adds the value of the current <see cref="GameTime"/> object to a specified number of whole and fractional minutes.
    /// </summary>
    /// <param name="minutes"></param>
    /// <returns></returns>
    public GameTime AddMinutes( double minutes )
    {
        return new GameTime( this.DateTimeOffset.AddMinutes( minutes ) );
    }

    /// <summary>
    /// Adds the value of the current <see cref="GameTime"/> object to a specified number of months.
    /// </summary>
    /// <param name="months"></param>
    /// <returns></returns>
    public GameTime AddMonths( int months )
    {
        return new GameTime( this.DateTimeOffset.AddMonths( months ) );
    }

    /// <summary>
    /// Adds a specified number of seconds to the value of the current <see cref="GameTime"/> object.
    /// </summary>
    /// <param name="seconds"></param>
    /// <returns></returns>
    public GameTime AddSeconds( double seconds )
    {
        return new GameTime( this.DateTimeOffset.AddSeconds( seconds ) );
    }

    /// <summary>
    /// Adds a specified number of ticks to the value of the current <see cref="GameTime"/> object.
    /// </summary>
    /// <param name="ticks"></param>
    /// <returns></returns>
    public GameTime AddTicks( long ticks )
    {
        // Since the constructor keeps only whole milliseconds (10,000 ticks), AddTicks(5000) on a
        // value at a whole millisecond returns the same value.
        return new GameTime( this.DateTimeOffset.AddTicks( ticks ) );
    }

    /// <summary>
    /// Adds a specified number of years to the value of the current <see cref="GameTime"/> object.
    /// </summary>
    /// <returns></returns>
    /// <param name="years"></param>
    public GameTime AddYears( int years )
    {
        return new GameTime( this.DateTimeOffset.AddYears( years ) );
    }

    /// <summary>
    /// Compares the value of this instance to a specified <see cref="GameTime"/> value and
    /// indicates whether this instance is earlier than, the same as, or later than the specified value.
    /// </summary>
    /// <param name="time">The object to compare.</param>
    /// <returns>
    /// </returns>
    public int CompareTo( GameTime time )
    {
        return this.DateTimeOffset.CompareTo( time.DateTimeOffset );
    }

    /// <summary>
    /// Returns a value that indicates whether the value of this instance
    /// is equal to the value of a specified <see cref="GameTime"/> object.
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public bool Equals( GameTime time )
    {
        return this.DateTimeOffset.Equals( time.DateTimeOffset );
    }

    /// <summary>
    /// Subtracts the specified gameTime from this instance.
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public TimeSpan Subtract( GameTime time )
    {
        // The gap between the UTC instants; it is negative when time is later than this instance.
        return this.DateTimeOffset.Subtract( time.DateTimeOffset );
    }

    /// <summary>
    /// Subtracts the specified duration from this instance.
    /// </summary>
    /// <param name="timeSpan"></param>
    /// <returns></returns>
    public GameTime Subtract( TimeSpan timeSpan )
    {
        return new GameTime( this.DateTimeOffset.Subtract( timeSpan ) );
    }

    /// <summary>
    /// Returns the Unix time representation of the value of the current <see cref="GameTime"/> object.
    /// </summary>
    /// <see href="http://pubs.opengroup.org/onlinepubs/9699919799/basedefs/V1_chap04.html#tag_04_15"/>
    /// <returns></returns>
    public double ToUnixTimeSeconds()
    {
        // The difference is taken between instants, so the offset does not matter: 1970-01-01
        // 09:00 at +09:00 gives 0. Fractional seconds are kept.
        return ( DateTimeOffset - new DateTimeOffset( 1970, 1, 1, 0, 0, 0, TimeSpan.Zero ) ).TotalSeconds;
    }

    /// <summary>
    /// Converts the value of the current <see cref="GameTime"/> object to local time.
    /// </summary>
    /// <returns></returns>
    public GameTime ToLocalTime()
    {
        var result = this;
        result.DateTimeOffset = this.DateTimeOffset.ToLocalTime();
        return result;
    }

    public long ToFileTime( TimeSpan timeSpan )
    {
        return DateTimeOffset.ToFileTime();
    }

    /// <summary>
    /// Converts the value of the current <see cref="GameTime"/> object to a
    /// <see cref="GameTime"/> that represents the time in a specified offset.
    /// </summary>
    public GameTime ToOffset( TimeSpan timeSpan )
    {
        var result = this;
        result.DateTimeOffset = this.DateTimeOffset.ToOffset( timeSpan );
        return result;
    }

    public string ToString( string format )
    {
        // Formats the wall clock in the stored offset using the current culture.
        return DateTimeOffset.ToString( format );
    }

    /// <summary>
    /// Converts the value of the current <see cref="GameTime"/> object to Coordinated Universal Time (UTC).
    /// </summary>
    /// <returns></returns>
    public GameTime ToUniversalTime()
    {
        var result = this;
        result.DateTimeOffset = this.DateTimeOffset.ToUniversalTime();
        return result;
    }

    #endregion Methods

    #region Operators

    /// <summary>
    /// Defines an implicit conversion of a string to a <see cref="GameTime"/> object.
    /// </summary>
    /// <param name="str">
    /// A string that contains a date and time to convert.
    /// </param>
    /// <returns>
    /// The <see cref="GameTime"/> object that is equivalent to the date and time
    /// contained in <paramref name="str"/>.
    /// </returns>
    public static implicit operator GameTime( string str )
    {
        // Same as Parse, so assigning an unreadable string to a GameTime throws.
        return Parse( str );
    }

    public static implicit operator GameTime( DateTimeOffset dateTime )
    {
        // Goes through the constructor, so the offset becomes the base offset and sub-millisecond
        // ticks are lost.
        return new GameTime( dateTime );
    }

    /// <summary>
    /// Indicates whether two specified GameTime objects are equal.
    /// </summary>
    /// <param name="t1">The first object to compare</param>
    /// <param name="t2">The second object to compare</param>
    public static bool operator ==( GameTime t1, GameTime t2 )
    {
        // if both are null or both are same instance, return true.
        if( System.Object.ReferenceEquals( t1, t2 ) )
            return true;

        // if one is null, but not both, return false.
        if( ( ( object )t1 == null ) || ( ( object )t2 == null ) )
            return false;

        // Equal when the UTC instants match, whatever the offsets.
        return t1.DateTimeOffset == t2.DateTimeOffset;
    }

    /// <summary>
    /// Indicates whether two specified GameTime objects are unequal.
    /// </summary>
    /// <param name="t1">The first object to compare</param>
    /// <param name="t2">The second object to compare</param>
    public static bool operator !=( GameTime t1, GameTime t2 )
    {
        return !( t1 == t2 );
    }

    /// <summary>
    /// Adds a specified time interval to a specified GameTime,
    /// yielding a new GameTime
    /// </summary>
    /// <param name="time"></param>
    /// <param name="span"></param>
    /// <returns></returns>
    public static GameTime operator +( GameTime time, TimeSpan span )
    {
        return new GameTime( time.DateTimeOffset + span );
    }

    /// <summary>
    /// Subtracts a specified time interval from a specified GameTime,
    /// yielding a new GameTime.
    /// </summary>
    /// <param name="time"></param>
    /// <param name="span"></param>
    /// <returns></returns>
    public static GameTime operator -( GameTime time, TimeSpan span )
    {
        return new GameTime( time.DateTimeOffset - span );
    }

    /// <summary>
    /// Subtracts a specified GameTime from another specified GameTime,
    /// yielding a time interval.
    /// </summary>
    /// <param name="t1"></param>
    /// <param name="t2"></param>
    /// <returns></returns>
    public static TimeSpan operator -( GameTime t1, GameTime t2 )
    {
        return t1.DateTimeOffset - t2.DateTimeOffset;
    }

    /// <summary>
    /// Determines whether one specified <see cref="GameTime"/> object is later than
    /// a second specified <see cref="GameTime"/> object.
    /// </summary>
    /// <param name="t1"></param>
    /// <param name="t2"></param>
    public static bool operator >( GameTime t1, GameTime t2 )
    {
        return t1.DateTimeOffset > t2.DateTimeOffset;
    }

    /// <summary>
    /// Determines whether one specified <see cref="GameTime"/> object is later than or the same as
    /// a second specified <see cref="GameTime"/> object.
    /// </summary>
    /// <param name="t1"></param>
    /// <param name="t2"></param>
    public static bool operator >=( GameTime t1, GameTime t2 )
    {
        return t1.DateTimeOffset >= t2.DateTimeOffset;
    }

    /// <summary>
    /// Determines whether one specified <see cref="GameTime"/> object is earlier
    /// than a second specified <see cref="GameTime"/> object.
    /// </summary>
    /// <param name="t1"></param>
    /// <param name="t2"></param>
    public static bool operator <( GameTime t1, GameTime t2 )
    {
        return t1.DateTimeOffset < t2.DateTimeOffset;
    }

    /// <summary>
    /// Determines whether one specified <see cref="GameTime"/> object is the same as
    /// or earlier than a second specified <see cref="GameTime"/> object.
    /// </summary>
    public static bool operator <=( GameTime t1, GameTime t2 )
    {
        return t1.DateTimeOffset <= t2.DateTimeOffset;
    }
    #endregion Operators
}//public struct GameTime : IComparable, IComparable<GameTime>, IEquatable<GameTime>

/// <summary>
/// Stores GameTime as a JSON string and reads it back; the struct's JsonConverter attribute
/// attaches it.
/// </summary>
public class GameTimeConverter : JsonConverter
{
    public override bool CanConvert( Type objectType )
    {
        // Also claims GameTime?, so nullable fields and properties go through this converter.
        if( objectType == typeof( GameTime ) || objectType == typeof( GameTime? ) )
            return true;
        return false;
    }

    public override object ReadJson( JsonReader reader, Type objectType, object existingValue,
        JsonSerializer serializer )
    {
        var nullable = Newtonsoft.Json.Utilities.ReflectionUtils.IsNullableType( objectType );
        // A JSON null becomes null only for GameTime?; for a plain GameTime it throws.
        if( reader.TokenType == JsonToken.Null )
        {
            if( nullable == false )
                throw new Exception( "Cannot convert null value to {0}.".FormatWith( CultureInfo.InvariantCulture, objectType ) );
            return null;
        }

        // Requires a String token. A number, an object, or a date the reader has already turned
        // into a Date token throws.
        if( reader.TokenType != JsonToken.String )
            throw new Exception( "Unexpected token parsing date. Expected String, got {0}.".FormatWith( CultureInfo.InvariantCulture, reader.TokenType ) );
        var value = reader.Value.ToString();
        // An empty string reads as null for GameTime?; for a plain GameTime it reaches Parse and
        // throws.
        if( string.IsNullOrEmpty( value ) && nullable )
            return null;

        // Reads the server's form in any culture, and the current-culture text that WriteJson
        // produces with the current culture.
        return GameTime.Parse( value );

    }//public override object ReadJson(...)

    public override void WriteJson( JsonWriter writer, object value, JsonSerializer serializer )
    {
        string gameTime;
        // Only a boxed GameTime is accepted; any other value, null included, throws.
        if( value is GameTime )
            gameTime = ( ( GameTime )value ).ToString();
        else
            throw new Exception( "Unexpected value when converting date. Expected GameTime got {0}."
                .FormatWith( CultureInfo.InvariantCulture, Newtonsoft.Json.Utilities.ReflectionUtils.GetObjectType( value ) ) );

        writer.WriteValue( gameTime );
    }
}//public class GameTimeConverter : JsonConverter
