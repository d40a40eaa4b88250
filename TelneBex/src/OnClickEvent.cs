/*
 * Delegate type for handlers that receive a sender and a UserActionsEngine.ElementItem.
 */
namespace TelneBex
{
	public delegate void OnClickEvent(object sender, UserActionsEngine.ElementItem elemItem);
}
