/*
 * Shared compile-time constants: three field-name strings and four byte identifiers for classifier
 * types, where 0 covers all types and 1 to 3 pick one type.
 */
#region Using Directives


using DevExpress.XtraEditors;
using DevExpress.XtraGrid;


#endregion
namespace NorroTix
{
    #region Define CONSTANTS
    /// <summary>
    /// Константы модуля
    /// </summary>
    public static class Const
    {
        /// <summary>
        /// Each string matches the part of its constant name after the prefix.
        /// </summary>
        public const string TerminField_CLT_ID = "CLT_ID";
        public const string TerminField_CLT_NAME = "CLT_NAME";
        public const string TerminField_CLT_DATA = "CLT_DATA";



        /// <summary>
        /// IDValues of ClassifierType
        /// </summary>
        public const byte CL_TEXTURE_CLT_TYPE_ALL          = 0;
        /// <summary>
        /// Values rise by one from the all-types value of 0, so a new type would take 4.
        /// </summary>
        public const byte CL_TEXTURE_CLT_TYPE_MAIN         = 1;
        public const byte CL_TEXTURE_CLT_TYPE_ADJ          = 2;
        public const byte CL_TEXTURE_CLT_TYPE_CORE         = 3;
    }
    #endregion
}
