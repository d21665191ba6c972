/*
 * Lists 34 service kinds numbered implicitly from 0, so Start is the default, Unknown is 16 and
 * End is 17.
 */
namespace GARTEDOR.Mobile.Core
{
	public enum ServiceType
	{
        Start,
        Move,
        Air,
        Taxi,
        Hotel,
        Transit,
        Accommodation,
        Meeting,
        Other,
        BikeRental,
        Rail,
        Train,
        Car,
        CarRental,
        Drive,
        Walk,
        Unknown,
        End,
        Bike,
        DriveRental,
        LocalTransit,
        LocalWalk,
        GenericHotel,
        LocalMove,
        GroundTransport,
        Flight,
        Lunch,
        Breakfast,
        Dinner,
        Entertainment,
        Transport,
        TaxiHiddenByPolicy,
        WalkHiddenByPolicy,
        /// <summary>
        /// PersonalTransit is 33; inserting a member anywhere before it would shift the integer
        /// value of every member that follows.
        /// </summary>
        PersonalTransit
    }
}
