/*
 * A switch that takes the next command-line value as its data and tracks whether any data has been
 * set.
 */
namespace ValreRo.ApplicationSupport
{
    public class DataCommandLineArgument : CommandLineArgument
    {
        private bool _hasData = false;
        private string _data = "";

        #region contructors

        /// <summary>
        /// Starts with no data: HasData is false and Data is empty.
        /// </summary>
        public DataCommandLineArgument( string arg, string help )
            : base( arg, help )
        {
        }
        /// <summary>
        /// The data comes first, before name and help; a supplied value counts as data even when
        /// empty.
        /// </summary>
        public DataCommandLineArgument( string data, string arg, string help )
            : base( arg, help )
        {
            _hasData = true;
            _data = data;
        }
        
        #endregion

        #region properties
        /// <summary>
        /// Setting Data always marks HasData true, even for an empty string.
        /// </summary>
        public string Data
        {
            set
            {
                _data = value;
                _hasData = true;
            }
            get
            {
                return _data;
            }
        }

        /// <summary>
        /// Clearing HasData also resets Data to empty, so an old value does not survive.
        /// </summary>
        public bool HasData
        {
            set
            {
                _hasData = value;
                if( !_hasData ) 
                {
                    _data = "";
                }
            }
            get
            {
                return _hasData;
            }
        }
        #endregion
    }
}
