/*
 * Lets store UI elements rebind subscriptions, drop them, and refresh localized text.
 */
namespace MTD.Views
{
    public interface IStoreElementView
    {
        void Resubscribe();
        void ClearDisposables();
        void RefreshLanguage();
    }
}
