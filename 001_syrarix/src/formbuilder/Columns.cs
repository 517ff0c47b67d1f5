using formbuilder.repositories;

namespace formbuilder
{
    /// <summary>
    /// The columns of the forms table under the names the form screens use.
    /// </summary>
    public static class Columns
    {
        public const string ID_KEY = FormProvider.Constants._ID;
        public const string NAME_KEY = FormProvider.Constants.NAME;
        public const string NUMBER_KEY = FormProvider.Constants.NUMBER;
        public const string DESCRIPTION_KEY = FormProvider.Constants.DESCRIPTION;
        public const string JSON_KEY = FormProvider.Constants.JSON;
        public const string STATUS_KEY = FormProvider.Constants.STATUS;
        public const string ESIGN_KEY = FormProvider.Constants.E_SIGN_NUMBER;
    }
}
