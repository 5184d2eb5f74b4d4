/*
 * Holds a longitude and latitude pair as doubles.
 */
namespace SponsorPay
{
	public class SPLocation
	{
        public double Long { get; set; }

        public double Lat { get; set; }
	}
}
