namespace PelvoFen.Domain.Calculator
{
  /// <summary>
  /// Plain holder for one plan's data; every string field starts empty rather than null, and
  /// nothing here checks ages, face limits or rates against each other.
  /// </summary>
  public class Plan
  {
    string mControlCode = string.Empty;
    string mDesc = string.Empty;
    string mSmallDesc = string.Empty;
    string mGender = string.Empty;
    string mSmoker = string.Empty;
    string mTerminationDate = string.Empty;
    string mAgeCalcMethod = string.Empty;
    string mPlanCode = string.Empty;
    /// <summary>
    /// Numeric fields start at zero and bools at false until a caller assigns them.
    /// </summary>
    int mProdId;
    int mFromAge;
    int mToAge;
    bool mIsManco;
    /// <summary>
    /// Face bounds are stored as given; the class does not check that MinFaceValue is at most
    /// MaxFaceValue.
    /// </summary>
    decimal mMinFaceValue;
		decimal mMaxFaceValue;
		decimal mRate;
		decimal mPrem;
		decimal mServiceFee;
		
   /// <summary>
   /// The properties only read and write their backing fields, with no side effects or validation.
   /// </summary>
   public string ControlCode {
    get {
      return mControlCode;
    }
    set { 
      mControlCode = value;
    }
      }
    
    public string PlanCode {
    get {
      return mPlanCode;
    }
    set { 
      mPlanCode = value;
    }
    }
    public int ProdId {
    get {
      return mProdId;
    }
    set { 
      mProdId = value;
    }
    }
    
    public string Description { 
    get { 
      return mDesc;
    }	
      set { 
      mDesc = value;
    }
      }
    
    public string SmallDescription { 
    get { 
      return mSmallDesc;
    }	
      set { 
      mSmallDesc = value;
    }
      }
    
    public int FromAge { 
    get { 
      return mFromAge;
    }	
      set { 
      mFromAge = value;
    }
      }
    
    public int ToAge { 
    get { 
      return mToAge;
    }	
      set { 
      mToAge = value;
    }
      }
    
    public string Gender { 
    get { 
      return mGender;
    }	
      set { 
      mGender = value;
    }
      }
    
    public string Smoker { 
    get { 
      return mSmoker;
    }	
      set { 
      mSmoker = value;
    }
      }
    
    /// <summary>
    /// Kept as text, so no date parsing or format check happens here.
    /// </summary>
    public string TerminationDate { 
    get { 
      return mTerminationDate;
    }	
      set { 
      mTerminationDate = value;
    }
      }
    
    public string AgeCalcMethod { 
    get { 
      return mAgeCalcMethod;
    }	
      set { 
      mAgeCalcMethod = value;
    }
      }
    
    public bool IsManco { 
    get { 
      return mIsManco;
    }	
      set { 
      mIsManco = value;
    }
      }
    
    public decimal MinFaceValue { 
    get { 
      return mMinFaceValue;
    }	
      set { 
      mMinFaceValue = value;
    }
      }
    
    public decimal MaxFaceValue { 
    get { 
      return mMaxFaceValue;
    }	
      set { 
      mMaxFaceValue = value;
    }
      }
    
    public decimal Rate { 
    get { 
      return mRate;
    }	
      set { 
      mRate = value;
    }
      }
    
    public decimal Prem { 
    get { 
      return mPrem;
    }	
      set { 
      mPrem = value;
    }
      }
      
      public decimal ServiceFee { 
      get { 
        return mServiceFee;
      }	
      set { 
        mServiceFee = value;
      }
      } 
		

  }
}
