/*
 * Defines two enums: the Demo and Prod service types, and seven API identifiers.
 */
namespace GARTEDOR.Mobile.Services
{
	public enum RestClientServiceTypes
	{
		Demo,
		Prod
	}

	public enum GartedorAPI
	{
		Base,
		KCR,
		Neo,
        NeoTravel,
        NeoExpense,
        NeoNotifications,
        NeoMaintenance
    }
}
