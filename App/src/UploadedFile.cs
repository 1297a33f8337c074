/// <summary>
/// Holds an uploaded file's content type and data as strings.
/// </summary>
public sealed class UploadedFile
{
    public string ContentType { get; set; }

    public string FileData { get; set; }
}
