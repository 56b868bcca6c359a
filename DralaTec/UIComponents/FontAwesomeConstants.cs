/*
 * Maps icon names to single characters from the Unicode private-use area. A character shows as the
 * named icon only when the control's font is a Font Awesome font; in other fonts it usually draws
 * as a box or not at all.
 */
namespace DralaTec.UIComponents
{
    /// <summary>
    /// Font Awesome 4 glyphs, one string per icon name, for the text of FontAwesomeLabel and FontAwesomeButton.
    /// </summary>
    public static class FontAwesomeConstants
    {
        /// <summary>
        /// These are const, so referencing assemblies copy the values in when they compile and must
        /// be rebuilt to pick up a changed code point. The names follow Font Awesome's icon names,
        /// where a trailing O marks the outline variant.
        /// </summary>
        public const string FAAngleDown = "\uf107";
        public const string FAAngleRight = "\uf105";
        public const string FAArrowLeft = "\uf060";
        public const string FABriefcase = "\uf0b1";
        public const string FACalendar = "\uf073";
        public const string FACamera = "\uf030";
        public const string FACheck = "\uf00c";
        public const string FACheckSquareO = "\uf046";
        public const string FAChevronCircleRight = "\uf138";
        public const string FAChevronLeft = "\uf053";
        public const string FACircle = "\uf111";
        public const string FAComment = "\uf075";
        public const string FAComments = "\uf086";
        public const string FADotCircleO = "\uf192";
        public const string FAEnvelope = "\uf0e0";
        public const string FAExclamationTriangle = "\uf071";
        public const string FAFileText = "\uf15c";
        public const string FAFloppyO = "\uf0c7";
        public const string FAListOl = "\uf0cb";
        public const string FAMapMarker = "\uf041";
        public const string FAMobile = "\uf10b";
        public const string FAPaperclip = "\uf0c6";
        public const string FAQuestion = "\uf128";
        public const string FASignOut = "\uf08b";
        public const string FASquareO = "\uf096";
        public const string FAStar = "\uf005";
        public const string FATrashO = "\uf014";
        public const string FAUndo = "\uf0e2";
        public const string FAUser = "\uf007";
        public const string FAWrench = "\uf0ad";
    }
}
