using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace ValreRo.ApplicationSupport
{
    /// <summary>
    /// Holds the known arguments keyed by name plus a list of bare values. Enumerating it yields
    /// every registered argument, whether it was selected or not.
    /// </summary>
    public class ApplicationCommandLine : IEnumerable
    {
        #region members

        // these should be a list of prefixes.  basically you can make this
        // "", "-", "/" and the like.  I'm sure that someone will want arguments
        // that can start with "$" or "\" or even "Dear Lord why did you start
        // your program arguments with that."
        private string[] _argPrefixes = new string[]{"-", "/"};

        // these are the arguments from the commandline.
        private Hashtable _hCommandLineArgs = new Hashtable();

        // these are the files that we need to parse without an argument name.
        private StringCollection _sFileArgs = new StringCollection();

        #endregion

        #region methods

        /// <summary>
        /// True when arg starts with any configured prefix. The Substring length is clamped to
        /// arg.Length, so an argument shorter than a prefix is compared whole instead of throwing.
        /// </summary>
        private bool IsCommandLineArg( string arg )
        {
            // assume that its not
            bool bIsCommandLineArg = false;

            foreach( string argPrefix in _argPrefixes )
            {
                // grab its length
                string txtPart = arg.Substring( 0, Math.Min( arg.Length, argPrefix.Length ) );

                // compare
                if( argPrefix.CompareTo( txtPart ) == 0 )
                {
                    // PSYCH!!!!  this is the one time that we will true...
                    bIsCommandLineArg = true;
                    break;
                }
            }

            return bIsCommandLineArg;
        }

        #region ienumerable

        public IEnumerator GetEnumerator()
        {
            // Hashtable order is not insertion order, so help output and processing see the
            // arguments in hash order.
            return _hCommandLineArgs.Values.GetEnumerator();
        }


        #endregion

        #region parsing

        /// <summary>
        /// Fills in the registered arguments from args, so every name must be added through AddArg
        /// first. A data argument takes the next element as its value: "/input X" sets input's Data
        /// to "X". Elements without a prefix that no data argument took go to FileArgs.
        /// </summary>
        public void ParseCmdLineToArgs( string[] args )
        {
            // first make sure that there's a cmd line to parse
            if( args.Length == 0 )
            {
                // An empty command line is rejected rather than treated as nothing selected. Run
                // prints this message.
                throw new CommandlineException("no arguments received to parse");
            }

            // iterate through the arguments
            for( int iArgPos = 0; iArgPos < args.Length; iArgPos++ )
            {
                // first determine if this is a cmd line
                if( IsCommandLineArg( args[ iArgPos ] ) )
                {
                    // strip off the prefix to the arg.
                    string arg = args[ iArgPos ].Substring( Array.Find( _argPrefixes, prefix => args[ iArgPos ].StartsWith( prefix ) ).Length );

                    // now try to get this from the hashtable.
                    if( _hCommandLineArgs.ContainsKey( arg ) )
                    {
                        // save it
                        CommandLineArgument tempCmdLineArg = (CommandLineArgument)_hCommandLineArgs[ arg ];

                        // set it to true.
                        tempCmdLineArg.Selected = true;

                        // if this is a data argument then grab the
                        // data that is associated with this.
                        if( tempCmdLineArg is DataCommandLineArgument )
                        {
                            // look forward 1 to see if we have the data.
                            iArgPos++;

                            // expect that this wasn't the last one.
                            if( iArgPos >= args.Length )
                            {
                                // throw that there must be an error because
                                throw new CommandlineException("expected additional parameters");
                            }

                            // now figure that out whether or not the key
                            if( IsCommandLineArg( args[ iArgPos ] ) )
                            {
                                // The value slot may not look like a switch, so "/input /output"
                                // fails here instead of storing "/output" as data. This also
                                // rejects any value that itself begins with "-" or "/".
                                throw new CommandlineException("parameters not formatted as expected");
                            }
                            else
                            {
                                ( tempCmdLineArg as DataCommandLineArgument ).Data = args[ iArgPos ];
                            }
                        }
                    }
                    else
                    {
                        // Names are Hashtable keys with the default comparer, so matching is
                        // case-sensitive and "/Input" ends up here.
                        throw new CommandlineException("invalid cmdArg received");
                    }
                }
                else
                {
                    // For example, a second path given after "/input X" lands here.
                    _sFileArgs.Add( args[ iArgPos ] );
                }
            }
        }

        #endregion
        #region adding

        public void AddArg( CommandLineArgument arg )
        {
            // Hashtable.Add throws on a duplicate key, so each name can be registered only once.
            _hCommandLineArgs.Add( arg.Argument, arg );
        }
        #endregion

        #endregion

        #region properties

        public int ArgCount
        {
            get
            {
                return _hCommandLineArgs.Count;
            }
        }

        /// <summary>
        /// The array itself is handed out and stored, so changing its contents changes both switch
        /// detection and prefix stripping.
        /// </summary>
        public string[] ArgumentPrefixes
        {
            get
            {
                return _argPrefixes;
            }

            set
            {
                _argPrefixes = value;
            }
        }

        /// <summary>
        /// this collection is all the arguments left over
        /// that didn't have an argument.
        /// </summary>
        public StringCollection FileArgs
        {
            get
            {
                return _sFileArgs;
            }
            set
            {
                _sFileArgs = value;
            }
        }
        #endregion
    }
}
