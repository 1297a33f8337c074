/// <summary>
/// Keys of the messages shown for card reads. The text table is not part of this build, so each
/// member returns its own name as its text.
/// </summary>
public static class MessageKeys
{
    public static string MemberBlocked => nameof(MemberBlocked);

    public static string InvalidDateFormat() => nameof(InvalidDateFormat);

    public static string InvalidCsn() => nameof(InvalidCsn);

    public static string CardRejectedTitle() => nameof(CardRejectedTitle);

    public static string SendBrarivelData() => nameof(SendBrarivelData);

    public static string SendBrarivelDataTitle() => nameof(SendBrarivelDataTitle);

    public static string UnableToDetermineBrarivelData() => nameof(UnableToDetermineBrarivelData);

    public static string UnableToDetermineBrarivelDataTitle() => nameof(UnableToDetermineBrarivelDataTitle);

    public static string CardNotBiometrified() => nameof(CardNotBiometrified);

    public static string CardNotBiometrifiedTitle() => nameof(CardNotBiometrifiedTitle);

    public static string UnknownErrorReadingCard() => nameof(UnknownErrorReadingCard);

    public static string UnknownErrorReadingCardTitle() => nameof(UnknownErrorReadingCardTitle);

    public static string RenderCardFailed() => nameof(RenderCardFailed);
}
