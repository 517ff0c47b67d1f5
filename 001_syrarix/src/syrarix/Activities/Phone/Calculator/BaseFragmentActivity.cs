using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.OS;
using Android.Views;
using PelvoFen.Domain.Calculator;

namespace SyraRix.Activities.Phone.Calculator
{
    /// <summary>
    /// A plain Fragment despite the name and the attribute. Subclasses pass their layout resource
    /// to the constructor.
    /// </summary>
    [Activity(Label = "Fragment Activity")]
    public class BaseFragmentActivity : Fragment
    {
        const string TAG = "BaseFragment/";

        #region [ === Declarations === ]

        public string mMenuDescSelected;

        public View mViewGroup;

        public List<Person> mInsuredList = new List<Person>();
        
        int mResourceId;

        #region [ === Constructors === ]

        public BaseFragmentActivity(int resource)
        {
            this.mResourceId = resource;
        }

        #endregion

        #endregion

        #region [ === OnCreate, OnCreate View === ]

        public override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view is stored before the hooks run, because CreateControlsReference looks its
            // controls up through mViewGroup.
            View _view = inflater.Inflate(this.mResourceId, container, false);
            this.mViewGroup = _view;

            // Get Arguments values
            Bundle args = this.Arguments;
            // This must run before getInsureds, which copies mMenuDescSelected onto each Person.
            // Arguments must be set, or this line throws.
            this.mMenuDescSelected = args.GetString("MenuDescSelected");
            this.mInsuredList = this.getInsureds(args);

            // Execute class functions
            CreateControlsReference();
            // Order matters: controls must exist before handlers attach. Binding the adapter last
            // means a spinner's first ItemSelected fires after its handler is in place.
            SetHandles();
            BindSpinners();

            return _view;
        }

        #endregion

        #region [ === Virtual functions === ]

        /// <summary>
        /// Create references to controls
        /// </summary>
        public virtual void CreateControlsReference()
        { }

        /// <summary>
        /// Set handles for controls
        /// </summary>
        public virtual void SetHandles()
        { }

        /// <summary>
        /// Bind values to Spinners
        /// </summary>
        public virtual void BindSpinners()
        { }
        #endregion


        #region [ === Get Insureds === ]

        /// <summary>
        /// Builds the list in a fixed order: insured, spouse, child. A role whose deserialize
        /// result is null is skipped, so the list holds between zero and three entries.
        /// </summary>
        private List<Person> getInsureds(Bundle bundle)
        {
            Person _tempInsured;
            List<Person> _tempInsuredList = new List<Person>();

            // Insureds
            _tempInsured = LocalCommon.Deserialize<Person>(new Person(), bundle.GetString("Insured"));
            if (_tempInsured != null)
            {
                _tempInsured.MenuDescSelected = this.mMenuDescSelected;
                _tempInsuredList.Add(_tempInsured);
            }
            _tempInsured = null;

            // Spouse
            _tempInsured = LocalCommon.Deserialize<Person>(new Person(), bundle.GetString("Spouse"));
            if (_tempInsured != null)
            {
                _tempInsured.MenuDescSelected = this.mMenuDescSelected;
                _tempInsuredList.Add(_tempInsured);
            }
            _tempInsured = null;

            // Children
            _tempInsured = LocalCommon.Deserialize<Person>(new Person(), bundle.GetString("Child"));
            if (_tempInsured != null)
            {
                _tempInsured.MenuDescSelected = this.mMenuDescSelected;
                _tempInsuredList.Add(_tempInsured);
            }
            _tempInsured = null;

            return _tempInsuredList;
        }

        public Person GetPrimaryInsured()
        {
            // An empty list returns null, the same as when no person has the role.
            if (this.mInsuredList != null && this.mInsuredList.Count > 0)
            {
                return this.mInsuredList.Where(P => P.InsuredType == InsuredType.PRIMARY_INSURED).FirstOrDefault<Person>();
            }
            else
                return null;
        }

        public Person GetSpouseInsured()
        {
            if (this.mInsuredList != null && this.mInsuredList.Count > 0)
            {
                return this.mInsuredList.Where(P => P.InsuredType == InsuredType.SPOUSE).FirstOrDefault<Person>();
            }
            else
                return null;
        }

        public Person GetChildInsured()
        {
            if (this.mInsuredList != null && this.mInsuredList.Count > 0)
            {
                return this.mInsuredList.Where(P => P.InsuredType == InsuredType.CHILDREN).FirstOrDefault<Person>();
            }
            else
                return null;
        }

        #endregion


        // Class for FaceAmountPlanItem
        public class FaceAmountPlanItem
        {
            public decimal FaceAmount;

            public string PlanCode;
        }
    }
}
