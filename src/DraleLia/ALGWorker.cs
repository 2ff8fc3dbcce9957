/*
 * Runs a key generator for a web project in one of two ways. execALG finds the first configured
 * project whose generator configuration matches and passes the request to LPWASALGInterface.
 * doALGCall writes the order, and optionally a config, as XML files into the generator directory
 * and starts the project's generator executable with those paths and new output file names. It
 * then reads the key XML, and the license file as base64, into two public fields. The XML import,
 * the generator run and the output reads each run only while the result code is still 0, so the
 * first failure's code is what comes back.
 */
using System;
using System.Web;
using System.Xml;
using System.IO;
using System.Diagnostics;
using log4net;
using BrimeVik;
using PelteLin.NET;
using MelriRa;
using DraleLia;

using AjaxPro;

/// <summary>
/// Summary description for ALGWorker.
/// Get a valid module id and generate the required key
/// </summary>
namespace DraleLia
{
    public class ALGWorker
    {
        private static ILog log = LogManager.GetLogger( System.Reflection.MethodBase.GetCurrentMethod().DeclaringType );

        /// <summary>
        /// generate a key with the project whose generator configuration matches algconfig
        /// </summary>
        /// <param name="error"></param>
        /// <returns></returns>
        public  int execALG( string algpath, string algapp, string algconfig, string module, string regname, string instcode, int copyProtection, ref ALGkeys algkeys, ref string error )
        {
            // Stays at EC_ALGESSENTIALFILENOTFOUND when no project matches, so an unknown
            // configuration gives that code and no generator is called.
            int retVal = EC.EC_ALGESSENTIALFILENOTFOUND;
            foreach ( WebProject prj in ASConfiguration.Projects )
            {
                // Plain string equality, so the match is exact and case-sensitive; the first
                // matching project in ASConfiguration.Projects wins and later ones are ignored.
                if ( prj.GeneratorConfig == algconfig )
                {
                    retVal = execALG( prj, module, regname, instcode, copyProtection, ref algkeys, ref error );
                    break;
                }
            }

            return retVal;
        }


        /// <summary>
        /// generate a key with the generator of the given project
        /// </summary>
        /// <param name="error"></param>
        /// <returns></returns>
        private int execALG( WebProject prj, string module, string regname, string instcode, int copyProtection, ref ALGkeys algkeys, ref string error )
        {
            log.Debug( "called execALG(path=" + prj.GeneratorPath + ", app=" + prj.GeneratorApp + ", config=" + prj.GeneratorConfig + ", module=" + module + ", regname=" + regname + ", instcode=" + instcode + ", copyProtection=" + Convert.ToString(copyProtection) + ")..." );

            // The language argument is fixed to english for every key produced this way.
            LPWASALGInterface algiface = new LPWASALGInterface( prj, prj.GeneratorPath, "english" );

            // GenerateKey4Service takes copyProtection before instcode, unlike this method's own
            // parameter order; its return code and error text go straight back to the caller.
            return algiface.GenerateKey4Service( module, regname, copyProtection, instcode, ref algkeys, ref error );
        }

        /// <summary>
        /// Results of doALGCall held on the instance: the key file's XML and the license file as
        /// base64. They are cleared only after the generator exits with 0, so read them only when
        /// doALGCall has returned 0.
        /// </summary>
        public string ALGCallKey = "";
        public string ALGCallLicFileString = "";

        /// <summary>
        /// execute the ALG
        /// returns EC_OK or the error code
        /// </summary>
        public int doALGCall( WebProject prj, string order, string config )
        {
            int returnint = 0;
            string algpath = prj.GeneratorPath;
            string algconfig = "";
            string ordfilename = "";
            if ( returnint == 0 )
            {
                try
                {
                    XmlDocument ordXmlDoc = new XmlDocument();
                    // Parsing first means order text that is not well-formed XML is rejected
                    // before anything is written; on success the order is saved under the fixed
                    // name algcorder.xml in the generator directory, replacing any earlier one.
                    ordXmlDoc.Load( new StringReader( order ) );
                    ordfilename = SWUtil.fitPath( algpath ) + "algcorder.xml";
                    log.Debug( "Trying to store order " + ordfilename );
                    ordXmlDoc.Save( ordfilename );
                }
                catch ( Exception ex )
                {
                    log.Error( "ALGCall - error in order", ex );
                    log.Debug( "Erroneous order-xml: " + order );
                    returnint = EC.EC_ALG_XML_IMPORT_ORDER;
                }
            }
            if ( returnint == 0 )
            {
                // config must not be null; an empty or whitespace-only string passes the project's
                // own GeneratorConfig file to the generator, and anything else must be XML and is
                // saved as algcconfig.xml.
                if ( config.Trim().Equals( "" ) )
                {
                    algconfig = SWUtil.fitPath( algpath ) + prj.GeneratorConfig;
                    log.Debug( "using project config " + algconfig );
                }
                else
                {
                    try
                    {
                        XmlDocument configXmlDoc = new XmlDocument();
                        configXmlDoc.Load( new StringReader( config ) );
                        algconfig = SWUtil.fitPath( algpath ) + "algcconfig.xml";
                        log.Debug( "Trying to store config " + algconfig );
                        configXmlDoc.Save( algconfig );
                    }
                    catch ( Exception ex )
                    {
                        log.Error( "ALGCall - error in config", ex );
                        log.Debug( "Erroneous config-xml: " + config );
                        returnint = EC.EC_ALG_XML_IMPORT_CONFIG;
                    }
                }
            }

            string algcaller = prj.GeneratorApp;
            string algerr = SWUtil.fitPath( algpath ) + "algc.log";
            // Each output name gets a new GUID, so this run's key and license files have distinct
            // names; the temp_algc_ prefix is what the cleanup below matches.
            string keyfile = SWUtil.fitPath( algpath ) + "temp_algc_K_" + Guid.NewGuid().ToString() + ".xml";
            string licfile = SWUtil.fitPath( algpath ) + "temp_algc_X_" + Guid.NewGuid().ToString() + ".lic";

            // remove the output files
            foreach ( string file in Directory.GetFiles( algpath, "temp_algc_*.xml" ) )
            {
                // Leftover temp_algc_ outputs are removed before the generator runs, even when the
                // XML import failed; algcorder.xml and algcconfig.xml do not match these patterns
                // and are kept, and a failed delete is only logged.
                if ( !SWUtil.deleteFileifExists( file ) )
                {
                    log.Warn( "Deleting file " + file + " failed." );
                }
            }
            foreach ( string file in Directory.GetFiles( algpath, "temp_algc_*.lic" ) )
            {
                if ( !SWUtil.deleteFileifExists( file ) )
                {
                    log.Warn( "Deleting file " + file + " failed." );
                }
            }
            System.Diagnostics.Process algprocess = null;

            if ( returnint == 0 )
            {
                string algparams = "-o \"" + ordfilename + "\" -c \"" + algconfig + "\" -xk \"" + keyfile + "\" -l \"" + algerr + "\" -xml yes -xl \"" + licfile + "\"";
                // The -tck option's value comes from SWUtil.scrambleTimestamp over the current
                // local time.
                algparams = algparams + " -tck " + SWUtil.scrambleTimestamp( DateTime.Now, "TIMESTAMP_KEY_PLACEHOLDER", 5 );
                ProcessStartInfo startinfo = new ProcessStartInfo( SWUtil.fitPath( algpath ) + algcaller, algparams );
                startinfo.WindowStyle = ProcessWindowStyle.Hidden;
                // UseShellExecute must be false for standard output to be redirected.
                startinfo.UseShellExecute = false;
                startinfo.RedirectStandardOutput = true;
                startinfo.WorkingDirectory = SWUtil.fitPath( algpath );
                algprocess = new Process();
                algprocess.StartInfo = startinfo;
                algprocess.Start();
                // Output is drained to the end before WaitForExit, because waiting first could
                // block once the child fills the redirected pipe; the text is discarded, and the
                // generator's log goes to algc.log via -l.
                algprocess.StandardOutput.ReadToEnd();
                algprocess.WaitForExit();
                int algreturn = algprocess.ExitCode;
                if ( algreturn != 0 )
                {
                    log.Error( "ALGCall - call to ALG failed with error " + Convert.ToString( algreturn ) );
                    // A nonzero exit code is returned as is, so callers can receive the
                    // generator's own codes as well as EC constants.
                    returnint = algreturn;
                }
            }
            if ( returnint == 0 )
            {
                ALGCallKey = "";
                ALGCallLicFileString = "";
                // A missing key file is not an error; ALGCallKey just stays empty.
                if ( File.Exists( keyfile ) )
                {
                    try
                    {
                        log.Debug( "ALGCall - reading key file " + keyfile + "..." );
                        XmlDocument keyDoc = new XmlDocument();
                        keyDoc.Load( keyfile );
                        // OuterXml of the loaded document, so the stored key is the whole file
                        // re-serialised rather than its raw bytes.
                        ALGCallKey = keyDoc.OuterXml;
                    }
                    catch ( Exception ex )
                    {
                        log.Error( "Error reading output key xml", ex );
                        returnint = EC.EC_ALG_XML_LICFILE;
                    }
                }
            }

            if ( returnint == 0 && File.Exists( licfile ) )
            {
                try
                {
                    log.Debug( "ALGCall - reading lic file " + licfile + "..." );
                    byte[] b;
                    using ( FileStream fileStream = new FileStream( licfile, FileMode.Open, FileAccess.Read ) )
                    {
                        b = new byte[fileStream.Length];
                        fileStream.Read( b, 0, Convert.ToInt32( fileStream.Length ) );
                    }
                    // The license file is read as raw bytes and base64 encoded without line
                    // breaks; if it is missing, ALGCallLicFileString stays empty.
                    ALGCallLicFileString = Convert.ToBase64String( b, Base64FormattingOptions.None );
                    log.Debug( "Base64 encoded licfile has " + ALGCallLicFileString.Length + " characters" );
                }
                catch ( Exception ex )
                {
                    log.Error( "Error converting output lic file in base64", ex );
                    returnint = EC.EC_ALG_NOLICFILE;
                }
            }
            if ( algprocess != null && !algprocess.HasExited )
            {
                if ( algprocess.CloseMainWindow() == false )
                {
                    algprocess.Kill();
                }
            }
            return returnint;
        }
    }
}
