/*
 * Reads one document's typed property values from the ID_VALUE and ID_PROPERTY tables and exposes
 * them as executive-summary fields. The constructor stores the database handle, document id and
 * language code, then calls Load, which asks GetMyProperty for each field by property code and
 * value type. GetMyProperty filters a DataTable that GetMyAllProperties fills with one query on
 * first use and keeps for later calls, then picks the value column that matches the type. The
 * property getters turn missing values into false or an empty string, and Department resolves the
 * stored id to a list item name in the stored language.
 */
using System;
using System.Data;
using cz.belletix.db;

namespace EldeRio
{
    public class isrExecutiveSummary
    {
        /// <summary>
        /// Property codes matched against ID_PROPERTY.CODE by GetMyProperty; each pairs with a
        /// *_TYPE constant below that chooses the value column.
        /// </summary>
        public const string LIMITAPPLICATION_CODE = "ES_LIMAPP";
        public const string LIMITREVIEW_CODE = "ES_LIMREV";
        public const string IDDEPARTMENT_CODE = "ES_IDDEPT";
        public const string SYNOPSIS_CODE = "ES_SYNOPS";
        public const string MANAGEMENTSTRATEGY_CODE = "ES_MANSTR";
        public const string COLLATERALRATING_CODE = "ES_COLRAT";
        public const string PORTFOLIOINFORMATION_CODE = "ES_PORTFI";
        /// <summary>
        /// Value types passed to GetMyProperty: BOOL reads BOOLEANVALUE, LONG reads NUMERICVALUE
        /// and TEXT reads TEXTVALUE.
        /// </summary>
        public const string LIMITAPPLICATION_TYPE = "BOOL";
        public const string LIMITREVIEW_TYPE = "BOOL";
        public const string IDDEPARTMENT_TYPE = "LONG";
        public const string SYNOPSIS_TYPE = "TEXT";
        public const string MANAGEMENTSTRATEGY_TYPE = "TEXT";
        public const string COLLATERALRATING_TYPE = "TEXT";
        public const string PORTFOLIOINFORMATION_TYPE = "TEXT";
        /// <summary>
        /// List group passed to DataCore.GetListItemName when Department turns the stored id into a
        /// name.
        /// </summary>
        public const string DEPARTMENT_LISTGROUPCODE = "C_ES_DEPT";

        private string mCodeLanguage;
        /// <summary>
        /// Raw column values: null when the property row is absent, DBNull.Value when the row
        /// exists but the column is empty, otherwise the database value; setters replace them with
        /// plain values.
        /// </summary>
        private object mLimitApplication;
        private object mLimitReview;
        private object mIdDepartment;
        private object mSynopsis;
        private object mManagementStrategy;
        private object mCollateralRating;
        private object mPortfolioInformation;
        private DBLib mDb;
        private long mID;
        /// <summary>
        /// Cached result of GetMyAllProperties; once it is filled, later Load calls reuse the same
        /// rows and do not query again.
        /// </summary>
        private DataTable mObjectProperties;

        public bool LimitApplication
        {
            get
            {
                // Only the text "Y" counts as true; "N", any other value, a missing row or a
                // database null all give false, and the setter writes "Y" or "N" so a set value
                // reads back unchanged.
                if (mLimitApplication != null && mLimitApplication != DBNull.Value)
                    return mLimitApplication.ToString() == "Y";
                else
                    return false;
            }
            set { mLimitApplication = value ? "Y" : "N"; }
        }

        public bool LimitReview
        {
            get
            {
                if (mLimitReview != null && mLimitReview != DBNull.Value)
                    return mLimitReview.ToString() == "Y";
                else
                    return false;
            }
            set { mLimitReview = value ? "Y" : "N"; }
        }

        /// <summary>
        /// Returns the raw value, so callers may get null, DBNull.Value or the numeric column value
        /// exactly as the database returned it.
        /// </summary>
        public object IdDepartment
        {
            get
            {
                return mIdDepartment;
            }
            set
            {
                mIdDepartment = value;
            }
        }

        public string Department
        {
            get
            {
                // The stored value goes through Convert.ToInt64, so a numeric 12 becomes list id
                // 12; a missing department returns an empty string without a database call.
                if (mIdDepartment != null && mIdDepartment != DBNull.Value)
                    return DataCore.GetListItemName(mDb, DEPARTMENT_LISTGROUPCODE, Convert.ToInt64(mIdDepartment), mCodeLanguage);
                else
                    return string.Empty;
            }
        }

        public string Synopsis
        {
            get
            {
                // Text fields share one pattern: a missing row or null column gives an empty
                // string, and anything else gives its ToString.
                if (mSynopsis != null && mSynopsis != DBNull.Value)
                    return mSynopsis.ToString();
                else
                    return string.Empty;
            }
            set { mSynopsis = value; }
        }

        public string ManagementStrategy
        {
            get
            {
                if (mManagementStrategy != null && mManagementStrategy != DBNull.Value)
                    return mManagementStrategy.ToString();
                else
                    return string.Empty;
            }
            set { mManagementStrategy = value; }
        }

        public string CollateralRating
        {
            get
            {
                if (mCollateralRating != null && mCollateralRating != DBNull.Value)
                    return mCollateralRating.ToString();
                else
                    return string.Empty;
            }
            set { mCollateralRating = value; }
        }

        public string PortfolioInformation
        {
            get
            {
                if (mPortfolioInformation != null && mPortfolioInformation != DBNull.Value)
                    return mPortfolioInformation.ToString();
                else
                    return string.Empty;
            }
            set { mPortfolioInformation = value; }
        }

        public isrExecutiveSummary(DBLib aDb, long aId, string aCodeLanguage)
        {
            mDb = aDb;
            mID = aId;
            mCodeLanguage = aCodeLanguage;
            // Load runs here so the fields are filled as soon as the object exists; mDb and mID
            // must be assigned before it.
            Load();
        }

        /// <summary>
        /// Each call overwrites values set through the property setters with those from the cached
        /// property table.
        /// </summary>
        public void Load()
        {
            mLimitApplication = GetMyProperty(LIMITAPPLICATION_CODE, LIMITAPPLICATION_TYPE);
            mLimitReview = GetMyProperty(LIMITREVIEW_CODE, LIMITREVIEW_TYPE);
            mIdDepartment = GetMyProperty(IDDEPARTMENT_CODE, IDDEPARTMENT_TYPE);
            mSynopsis = GetMyProperty(SYNOPSIS_CODE, SYNOPSIS_TYPE);
            mManagementStrategy = GetMyProperty(MANAGEMENTSTRATEGY_CODE, MANAGEMENTSTRATEGY_TYPE);
            mCollateralRating = GetMyProperty(COLLATERALRATING_CODE, COLLATERALRATING_TYPE);
            mPortfolioInformation = GetMyProperty(PORTFOLIOINFORMATION_CODE, PORTFOLIOINFORMATION_TYPE);
        }

        protected DataTable GetMyAllProperties()
        {

            if (mObjectProperties == null)
            {
                // Rows are joined to their property definitions and limited to this document id
                // and to values whose VALIDFROM to VALIDTO range covers the current database date.
                mObjectProperties = new DataTable();
                // vlastnosti objektu
                string SQL = "SELECT V.NUMERICVALUE, V.DATEVALUE, V.STRINGVALUE, V.BOOLEANVALUE, V.TEXTVALUE, P.IDPROPERTY, P.CODE "
                    + "FROM ID_VALUE V JOIN ID_PROPERTY P ON (P.IDPROPERTY = V.IDPROPERTY) WHERE IDDOCUMENT = "
                    + mID.ToString() + " AND SYSDATE BETWEEN VALIDFROM AND VALIDTO";
                mDb.FillDataTable(mObjectProperties, SQL, null);
            }
            return mObjectProperties;
        }

        private object GetMyProperty(string aPropertyCode, string aValueType)
        {
            // Filters the cached rows in memory by property code; if several rows match, only the
            // first is used below.
            DataRow[] myProperties = GetMyAllProperties().Select("CODE IN ('" + aPropertyCode + "')");
            if (myProperties.Length == 0)
                return null;

            string myValueName = string.Empty;
            // The value type picks which value column holds the data; an unknown type returns
            // null, just as a missing row does.
            switch (aValueType)
            {
                case "DECIMAL":
                    myValueName = "NUMERICVALUE";
                    break;
                // IDDEPARTMENT_TYPE is "LONG", so department ids are read from NUMERICVALUE like
                // DECIMAL values.
                case IDDEPARTMENT_TYPE:
                    myValueName = "NUMERICVALUE";
                    break;
                case "DATE":
                    myValueName = "DATEVALUE";
                    break;
                case "STRING":
                    myValueName = "STRINGVALUE";
                    break;
                case "BOOL":
                    myValueName = "BOOLEANVALUE";
                    break;
                case "TEXT":
                    myValueName = "TEXTVALUE";
                    break;
                default:
                    return null;
            }
            // The column value is returned unchanged and may be DBNull.Value; the property getters
            // handle that case.
            return myProperties[0][myValueName];
        }
    }
}
