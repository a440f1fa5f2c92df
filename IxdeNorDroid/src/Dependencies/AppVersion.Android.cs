/*
 * Reads the installed package's version name and splits it on hyphens into a name, a release stage
 * and a revision. For example, a version name of "2.1.0-x-17" yields Name "2.1.0" and Revision
 * "17", and its stage is checked against the Stages constants.
 */
using Android.App;
using Android.Content.PM;
using IxdeNor.Dependencies;

namespace IxdeNor.Droid.Dependencies
{
    public class AppVersion : IAppVersion
    {
        public override string Version => Application.Context.ApplicationContext.PackageManager.GetPackageInfo(Application.Context.ApplicationContext.PackageName, 0).VersionName;
        /// <summary>
        /// Everything before the first hyphen; with no hyphen, this is the whole version name.
        /// </summary>
        public override string Name => Version.Split("-")[0];
        public override string Stage
        {
            get
            {
                var splits = Version.Split("-");

                // A version name with no hyphen counts as a production build.
                if (splits.Length < 2) {
                    return Stages.PROD;
                }

                // The second part is upper-cased before it is compared, and any value that matches
                // no known stage falls back to PROD.
                return splits[1].ToUpper() switch
                {
                    Stages.DEBUG => Stages.DEBUG,
                    Stages.DEV => Stages.DEV,
                    Stages.ALPHA => Stages.ALPHA,
                    Stages.BETA => Stages.BETA,
                    _ => Stages.PROD,
                };
            }
        }
        public override string Revision
        {
            get
            {
                var splits = Version.Split("-");
                // The revision exists only when there is a third hyphen-separated part; otherwise
                // it is null.
                return splits.Length >= 3 ? splits[2] : null;
            }
        }
    }
}
