/*
 * Colour value held as four byte channels plus an IsEmpty flag that only the Empty instance sets,
 * so Empty differs from an all-zero colour built any other way. It converts from
 * System.Drawing.Color, a grey level, or hex text, and derives scaled-alpha, blended, hex and
 * packed-integer forms as new values.
 */
using System;
using System.Drawing;

namespace Gandalf
{
    public struct PelnoDor
    {
        public byte Red { get; set; }
        public byte Green { get; set; }
        public byte Blue { get; set; }
        public byte Alpha { get; set; }
        public bool IsEmpty { get; private set; }

        public static readonly PelnoDor Empty = new PelnoDor{ Red = 0x00, Green = 0x00, Blue = 0x00, Alpha = 0, IsEmpty = true};
        public static readonly PelnoDor RedColor = new PelnoDor{ Red = 0xff, Alpha = 0xff}; 
        public static readonly PelnoDor WhiteColor = new PelnoDor{Red = 0xff, Green = 0xff, Blue = 0xff, Alpha = 0xff};
        public static readonly PelnoDor BlackColor = new PelnoDor{Red = 0x00, Green = 0x00, Blue = 0x00, Alpha = 0xff};

	    public PelnoDor DefaultDisabledColor()
	    {
		    // Keeps RGB and scales alpha by 0.7 with truncation, e.g. 255 becomes 178; the result
		    // is never IsEmpty.
		    return new PelnoDor() { Alpha = (byte) (Alpha*0.7), Red = Red, Green = Green, Blue = Blue };
	    }
        
        public static PelnoDor FromColor(Color color)
	    {
		    return new PelnoDor { Red = color.R, Green = color.G, Blue = color.B, Alpha = color.A };
	    }

        public static PelnoDor FromWhiteAlpha(float white, float alpha = 1)
	    {
		    // Inputs are fractions of 255, truncated: white 0.5 gives channels of 127; values
		    // outside 0 to 1 are not clamped.
		    return new PelnoDor {Alpha = (byte)(alpha * 0xff), Red = (byte)(white * 0xff), Green = (byte)(white * 0xff), Blue = (byte)(white * 0xff)};
	    }

        public PelnoDor WithAlpha(float alpha)
	    {
		    // Alpha is multiplied, not replaced: alpha 128 with WithAlpha(0.5f) gives 64.
		    return new PelnoDor {Alpha = (byte) (Alpha*alpha), Red = Red, Green = Green, Blue = Blue};
	    }

        public PelnoDor Mix(PelnoDor color, float factor)
	    {
		    var oldFactor = 1 - factor;
		    // Factor is the weight of the other colour: Red 200 mixed with Red 100 at 0.25 gives
		    // 200*0.75+100*0.25 = 175; alpha stays this colour's.
		    return new PelnoDor { Red = (byte)(Red * oldFactor + color.Red * factor), Green = (byte)(Green * oldFactor + color.Green * factor), Blue = (byte)(Blue * oldFactor + color.Blue * factor), Alpha = Alpha};
	    }
        
        public string ToHex()
	    {
		    // Order is red, green, blue, alpha, e.g. opaque red gives FF0000FF, unlike the
		    // alpha-first order FromHex reads.
		    return $"{Red:X2}{Green:X2}{Blue:X2}{Alpha:X2}";
	    }

	    /// <summary>
		/// Returns a AARRGGBB encoded integer for the color
		/// </summary>
	   	public int ToRGB()
	   	{
		    // Alpha 128 or more sets the sign bit, so opaque white gives -1.
		    return (Alpha << 24) | (Red << 16) | (Green << 8) | Blue;
	   	}

	    public static PelnoDor FromHex(string hex)
	    {
			// A leading # is dropped; a null string throws NullReferenceException.
			if (hex.StartsWith("#"))
	        	hex = hex.Substring(1, hex.Length - 1);


	        if (hex.Length != 6 && hex.Length != 8)
	            throw new ArgumentException("The hex values must be supplied using 2 charcters for each color channel (6 characters, or 8 characters, if the alpha channel value is also included). You may prefix the string with a # sign.");

	        byte a, r, g, b;

	        // Eight characters are read as AARRGGBB, so colour starts at index 2; six are RRGGBB
	        // with alpha 255. "80FF0000" gives alpha 128, red 255.
	        int start = (hex.Length == 8) ? 2 : 0;

	        r = ParseChannel(hex.Substring(start, 2));
	        g = ParseChannel(hex.Substring(start + 2, 2));
	        b = ParseChannel(hex.Substring(start + 4, 2));
	        a = (hex.Length > 6)
	            ? ParseChannel(hex.Substring(0, 2))
	            : (byte)0xff;

	        return new PelnoDor { Alpha = a, Blue = b, Green = g, Red = r };
	    }

	    private static byte ParseChannel(string value)
	    {
	        // Non-hex characters make Convert.ToByte throw FormatException.
	        return Convert.ToByte(value, 16);
	    }


        public bool Equals(PelnoDor other)
	    {
		    return this == other;
	    }

	    public override bool Equals(object obj)
	    {
		    if (obj is PelnoDor)
			    return this == ((PelnoDor)obj);

		    return false;
	    }

	    public static bool operator ==(PelnoDor x, PelnoDor y)
	    {
		    // IsEmpty takes part, so Empty is not equal to new PelnoDor() although every channel
		    // is zero.
		    return x.IsEmpty == y.IsEmpty &&
			       x.Alpha == y.Alpha &&
			       x.Blue == y.Blue &&
			       x.Green == y.Green &&
			       x.Red == y.Red;
	    }

	    public static bool operator !=(PelnoDor x, PelnoDor y)
	    {
		    return !(x == y);
	    }

	    public override int GetHashCode()
	    {
		    // Hashes the same five members == compares, so equal values hash alike.
		    return new { IsEmpty, Alpha, Blue, Green, Red }.GetHashCode();
	    }
    }
}
