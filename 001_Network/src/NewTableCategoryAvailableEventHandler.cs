/// <summary>
/// Represents the method that will handle the <see cref="NewTableCategoryAvailableEventArgs"/> of the P31Server.
/// </summary>
/// <param name="_Args">The data for the event.</param>
public delegate void NewTableCategoryAvailableEventHandler( NewTableCategoryAvailableEventArgs _Args );
