/*
 * Describes one named switch: its name without prefix, its help text, and a Selected flag that
 * parsing sets. The Selected setter goes through the virtual SetSelected, so subclasses can react
 * whenever the state changes.
 */
namespace ValreRo.ApplicationSupport
{
    public class CommandLineArgument
    {
        /// <summary>
        /// Name matched against the argument after its prefix is stripped, for example "input" for
        /// "/input".
        /// </summary>
        private string _arg = "";
        private string _help = "";
        private bool   _state;

        #region constructors

        public CommandLineArgument( string arg, string help )
        {
            _arg  = arg;
            _help = help;
        }

        /// <summary>
        /// Lets a switch start already selected; the two-argument constructor leaves the flag
        /// false.
        /// </summary>
        public CommandLineArgument( string arg, string help, bool state )
        {
            _arg  = arg;
            _help = help;
            _state= state;
        }


        #endregion

        #region properties

        public string Argument
        {
            get
            {
                return _arg;
            }

            set
            {

                _arg = value;
            }

        }

        public string HelpText
        {
            get
            {

                return _help;

            }

            set
            {
                _help = value;
            }
        }

        #endregion

        #region overrides

        /// <summary>
        /// Returns the help text, which help printing writes beside the switch name.
        /// </summary>
        public override string ToString()
        {
            return _help;
        }

        #endregion

        #region properties

        public bool Selected
        {
            get
            {
                return _state;
            }

            set
            {
                SetSelected( value );
            }
        }


        #endregion

        /// <summary>
        /// The only place the flag is written; overrides must call the base version or Selected
        /// stops reflecting the state.
        /// </summary>
        protected virtual void SetSelected( bool state )
        {
            _state = state;
        }
    }
}
