using formbuilder.repositories;

namespace formbuilder
{
    /// <summary>
    /// The status of the form being filled, as the form provider stores it.
    /// </summary>
    public enum FormStatusCode
    {
        NotStarted = FormProvider.Constants.STATUS_NEW,
        InProgress = FormProvider.Constants.STATUS_IN_PROGRESS,
        Complete = FormProvider.Constants.STATUS_COMPLETED,
        Inforce = FormProvider.Constants.STATUS_PROCESSED,
        PendingProspect = FormProvider.Constants.STATUS_PROSPECT,
        ApplicationDenied = 8
    }
}
