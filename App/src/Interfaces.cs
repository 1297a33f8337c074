/// <summary>
/// Contracts for getting record access from a source, plus refresh and dismiss capabilities.
/// </summary>
internal interface IDocumentSource
{
	IRecordAccess GetRecordAccess();
}

internal interface IRecordAccess
{
	bool IsReady();

	object GetItem();

	void Reset();
}

internal interface IRefreshable
{
	void Refresh();
}

internal interface IDismissable
{
	void Dismiss();
}
