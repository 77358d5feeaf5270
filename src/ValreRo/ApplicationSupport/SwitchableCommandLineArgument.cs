/*
 * A switch linked to a partner switch, so that setting one sets the partner to the opposite state.
 * The link is one-way: only the argument holding the reference pushes state, and each must
 * reference the other for the behavior to work both ways.
 */
namespace ValreRo.ApplicationSupport
{
    public class SwitchableCommandLineArgument : CommandLineArgument
    {
        private SwitchableCommandLineArgument _switchArg = null;

        #region constructor

        public SwitchableCommandLineArgument( string arg, string help,
            SwitchableCommandLineArgument switchArg )
            : base( arg, help )
        {
          _switchArg = switchArg;
        }

        public SwitchableCommandLineArgument( string arg, string help )
            : base( arg, help )
        {

        }
        #endregion

        #region properties

        public SwitchableCommandLineArgument SwitchArg
        {
            get
            {
                return _switchArg;
            }

            set
            {
                _switchArg = value;
            }
        }

        #endregion

        #region logic

        /// <summary>
        /// Sets this argument's own flag through the base method rather than the overridden
        /// SetSelected, so the partner update does not bounce back and recurse.
        /// </summary>
        protected void StateChangeTogglesRelativesState( bool state )
        {
            base.SetSelected( state );
        }

        /// <summary>
        /// Example: with A linked to B, setting A.Selected to true sets A to true and B to false,
        /// and leaves B's own partner untouched.
        /// </summary>
        protected override void SetSelected( bool state )
        {
            // set this argument
            base.SetSelected( state );

            // if relative has given its reference over - setting its state
            // will set its relative
            if ( _switchArg != null )
            {
                _switchArg.StateChangeTogglesRelativesState( !state );
            }
        }
        #endregion
    }
}
