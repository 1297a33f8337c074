/// <summary>
/// The program's user-interface texts. The text table is not part of this build, so each member
/// returns its own name as its text.
/// </summary>
public static class UiStrings
{
    public static string ii1Ilillli1l => nameof(ii1Ilillli1l);

    public static string il1I1iiliIll => nameof(il1I1iiliIll);

    public static string illlilIIilii => nameof(illlilIIilii);

    public static string GeneralTitle => nameof(GeneralTitle);

    public static string aak() => nameof(aak);

    public static string aar() => nameof(aar);

    public static string aat() => nameof(aat);

    public static string azy() => nameof(azy);

    public static string lc() => nameof(lc);

    public static string ld() => nameof(ld);

    public static string le() => nameof(le);

    public static string mc() => nameof(mc);

    public static string mj() => nameof(mj);

    public static string mn() => nameof(mn);

    public static string mp() => nameof(mp);

    public static string mq() => nameof(mq);

    public static string nb() => nameof(nb);

    public static string ne() => nameof(ne);

    public static string nj() => nameof(nj);

    public static string nk() => nameof(nk);

    public static string nl() => nameof(nl);

    public static string qv() => nameof(qv);

    public static string ri() => nameof(ri);

    public static string rq() => nameof(rq);

    public static string sa() => nameof(sa);

    public static string sc() => nameof(sc);

    public static string se() => nameof(se);

    public static string sg() => nameof(sg);

    public static string we() => nameof(we);

    public static string xw() => nameof(xw);

    public static string yk() => nameof(yk);

    public static string NoInternetTitle() => nameof(NoInternetTitle);

    public static string NoInternetMessage() => nameof(NoInternetMessage);

    public static string QualificationsTitle() => nameof(QualificationsTitle);

    public static string CourseSightTitle() => nameof(CourseSightTitle);

    public static string CitbTitle() => nameof(CitbTitle);

    public static string RenewCardConfirmation() => nameof(RenewCardConfirmation);

    public static string DigitalCertificateConfirmation() => nameof(DigitalCertificateConfirmation);
}
