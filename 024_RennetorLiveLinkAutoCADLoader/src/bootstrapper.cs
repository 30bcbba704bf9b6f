/*
 * Discovers and composes the LiveLink plug-in parts for AutoCAD at load time, choosing which parts
 * to use from the Rennetor versions that are both installed and configured. The constructor drives
 * the whole sequence. It hooks assembly resolution, reads configured versions from Constants, and
 * reads installed versions through registry and file-version lookups. It then intersects the two
 * and builds MEF directory catalogs over the executing folder and its immediate subfolders. Those
 * catalogs are filtered by "Bridge" and "RennetorVersion" export metadata into the set composed
 * into a CompositionRoot, while progress gathers in the shared boot log and is written to
 * BootLog.txt under the resolved logging path.
 */
namespace Rennetor.LiveLink.AutoCAD.Loader
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition.Hosting;
    using System.ComponentModel.Composition.Primitives;
    using System.ComponentModel.Composition;
    using System.Configuration;
    using System.Diagnostics;
    using System.IO;
    using System.Linq.Expressions;
    using System.Linq;
    using System.Reflection;
    using Rennetor.LiveLink.AutoCAD.Interfaces;

    /// <summary>
    /// All work happens in the constructor. Afterwards the object holds the usable version list and
    /// the composition container, and GetNewestRennetorVersion is its one public query.
    /// </summary>
    public class Bootstrapper
    {
        #region properties
        /// <summary>
        /// Filled from Constants.SupportedAutoCadVersions in GetAppConfigVersioning; stays null if
        /// reading the configuration throws.
        /// </summary>
        public List<string> _AutocadVersions;
        /// <summary>
        /// Versions that are installed and, when any are configured, also configured.
        /// GetSupportedVersions sets it to an empty list when none are usable, and FilterCatalogs
        /// and GetMatchingPartsCatalog read it.
        /// </summary>
        public List<RennetorVersion> _RennetorVersions;
        /// <summary>
        /// Configured versions with only ConfigListing set. It stays null when the configuration
        /// cannot be read, which GetUsableRennetorVersions treats as nothing configured.
        /// </summary>
        private List<RennetorVersion> _AppConfigRennetorVersions;

        /// <summary>
        /// Shared log instance; entries accumulate in memory through AddToLog and reach disk only
        /// when WriteToFile is called.
        /// </summary>
        private readonly ILog _BootLog = BootLog.Instance;
        private readonly string _BootLogName = @"BootLog.txt";

        public Constants _Constants = new Constants();
        /// <summary>
        /// Created only after catalog filtering returns a result; stays null when parts discovery
        /// fails.
        /// </summary>
        private CompositionContainer _Container;
        /// <summary>
        /// Import target that ComposeParts fills from the filtered catalogs.
        /// </summary>
        private CompositionRoot _Root;
        
        /// <summary>
        /// Resolved once in the constructor; every WriteToFile call pairs it with _BootLogName.
        /// </summary>
        private string _BootLogPath;
        #endregion properties

        /// <summary>
        /// The order of steps matters. The resolve handler is attached before anything that may
        /// load dependent assemblies. The log path must exist before GetAppConfigVersioning can
        /// flush the log on a configuration error. GetSupportedVersions must run before
        /// ComposeLiveLink, because catalog filtering reads _RennetorVersions.
        /// </summary>
        public Bootstrapper()
        {
            // While attached, assemblies that fail normal binding are searched for in the
            // subfolders of the loader's folder; the handler is detached again as the
            // constructor's last step.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);
            var cleaner = new Cleaner();
            cleaner.RemoveTempFiles();
            var logPathResolver = new LogPathResolver();
            _BootLogPath = logPathResolver.GetLoggingPath();
            GetSupportedVersions();
            ComposeLiveLink();
            // Flushes everything logged during discovery and composition in one write.
            _BootLog.WriteToFile(_BootLogPath, _BootLogName);
            AppDomain.CurrentDomain.AssemblyResolve -= OnAssemblyResolve;
        }

        private Assembly OnAssemblyResolve(object sender, ResolveEventArgs e)
        {
            var result = default(Assembly);
            var executingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var subDirs = Directory.GetDirectories(executingDirectory);
            var versions = new List<FileVersionInfo>();
            subDirs
                .ToList()
                .ForEach(x =>
                    {
                        var files = Directory.GetFiles(x);
                        files
                            .ToList()
                            .ForEach(z =>
                                {
                                    // AssemblyName parses the full display name, so a request like
                                    // "Foo, Version=..., Culture=neutral" is matched against
                                    // "Foo.dll" and the requested version plays no part in the
                                    // match.
                                    if (string.Equals(Path.GetFileName(z), new AssemblyName(e.Name).Name + ".dll", StringComparison.OrdinalIgnoreCase))
                                    {
                                        var version = FileVersionInfo.GetVersionInfo(z);
                                        versions.Add(version);
                                    }
                                });
                    });
            
            // FirstOrDefault yields null when no candidate file was found, which the next line
            // maps to a null assembly.
            var highestVersion = versions.OrderByDescending(x => new Version(x.FileMajorPart, x.FileMinorPart, x.FileBuildPart, x.FilePrivatePart)).FirstOrDefault();
            result = highestVersion != null ? Assembly.LoadFrom(highestVersion.FileName) : default(Assembly);
            if (result != default(Assembly))
            {
                var message = string.Format(@"assembly resolved to {0} name {1}", result.Location, result.FullName);
            }
            else
            {
                var message = string.Format(@"cannot resolve assembly {0}", e.Name);
            }
            return result;
        }

        /// <summary>
        /// Fills _RennetorVersions in three steps: configured listings, installed versions, then
        /// the usable set. GetUsableRennetorVersions returns null when nothing is installed. That
        /// null becomes an empty list, so later Count calls and the newest-version lookup see no
        /// versions rather than null.
        /// </summary>
        private void GetSupportedVersions()
        {
            GetAppConfigVersioning();
            var installedComsols = GetInstalledRennetorVersions();
            var matchingSupportedComsols = GetUsableRennetorVersions(installedComsols, _AppConfigRennetorVersions);
            
            if (matchingSupportedComsols != default(IEnumerable<RennetorVersion>))
                _RennetorVersions = matchingSupportedComsols as List<RennetorVersion>;
            else
                _RennetorVersions = new List<RennetorVersion>();
        }

        /// <summary>
        /// Wraps each configured listing string in a RennetorVersion with only ConfigListing set,
        /// so matching against installed versions compares those strings alone. A
        /// ConfigurationErrorsException is logged and flushed at once, leaving
        /// _AppConfigRennetorVersions null.
        /// </summary>
        private void GetAppConfigVersioning()
        {
            var assemblyLocation = this.GetType().Assembly.Location;
            try
            {
                _AutocadVersions = _Constants.SupportedAutoCadVersions;
                var appconfigRennetorListings = new List<RennetorVersion>();
                _Constants.SupportedRennetorVersions
                    .ForEach(x => 
                        {
                            _BootLog.AddToLog(string.Format(@"Configured Rennetor versions: {0}", x));  
                                appconfigRennetorListings
                                .Add(new RennetorVersion
                                {
                                    ConfigListing = x
                                });
                        });
                _AppConfigRennetorVersions = appconfigRennetorListings;
                
            }
            catch(ConfigurationErrorsException)
            {
                _BootLog.AddToLog(string.Format(@"a configuration errors exception was thrown trying to read config data related to the following assembly: {0}", assemblyLocation));
                _BootLog.WriteToFile(_BootLogPath, _BootLogName);
            }
        }

        /// <summary>
        /// Registry keys from RegistryFinder are turned into FileVersionInfo entries by
        /// RennetorVersionFinder. Each entry becomes a RennetorVersion whose ConfigListing is the
        /// finder's common-number form and whose Version holds the four file-version parts used
        /// later to pick the newest. A null or empty version result yields an empty list, not null.
        /// </summary>
        private IEnumerable<RennetorVersion> GetInstalledRennetorVersions()
        {
            _BootLog.AddToLog(@"GetInstalledRennetorVersions, entering method");
            var finder = new RegistryFinder();
            var keys = finder.GetRennetorKeys();
            if (keys != default(IEnumerable<string>))
            {
                keys
                    .ToList()
                    .ForEach(x => _BootLog.AddToLog(string.Format(@"installed rennetor versions paths: {0}", x)));
            }
            var versionFinder = new RennetorVersionFinder();
            var installedRennetorVersions = new List<RennetorVersion>();
            
            var versions = versionFinder.GetVersion(keys);
            if( versions != default(IEnumerable<FileVersionInfo>) && versions.Count() > 0)
            {
                versions
                    .ToList()
                    .ForEach(x => installedRennetorVersions
                        .Add(new RennetorVersion
                            {
                                FileVersion = x.FileVersion,
                                ProductVersion = x.ProductVersion,
                                ConfigListing = versionFinder.ToCommonNumber(x),
                                VersionInfo = x,
                                Version = new Version
                                        (
                                            x.FileMajorPart,
                                            x.FileMinorPart,
                                            x.FileBuildPart,
                                            x.FilePrivatePart
                                        )
                            }))
                            ;

            }

            // Removes entries that RennetorVersionConfigListingComparer treats as equal before the
            // list is matched against configured listings.
            installedRennetorVersions = installedRennetorVersions.Distinct(new RennetorVersionConfigListingComparer()).ToList();
            return installedRennetorVersions;
        }

        /// <summary>
        /// Nothing installed returns null, and nothing configured returns all installed entries.
        /// Otherwise it returns the installed entries whose ConfigListing matches a configured
        /// listing, in configured order, and falls back to all installed when none match. Example:
        /// installed A and B with configured B and C gives [B]; configured C alone gives A and B.
        /// </summary>
        private IEnumerable<RennetorVersion> GetUsableRennetorVersions(IEnumerable<RennetorVersion> installedComsols, IEnumerable<RennetorVersion> configuredComsols)
        {
            _BootLog.AddToLog(@"GetUsableRennetorVersions, entering method");
            if (installedComsols == default(IEnumerable<RennetorVersion>) || installedComsols.Count() == 0)
                return default(IEnumerable<RennetorVersion>);

            if (configuredComsols == default(IEnumerable<RennetorVersion>) || configuredComsols.Count() == 0)
                return installedComsols;

            installedComsols.ToList().ForEach(x => _BootLog.AddToLog(string.Format(@"installed Comsols: {0}", x.ConfigListing)));
            configuredComsols.ToList().ForEach(x => _BootLog.AddToLog(string.Format(@"configured comsols: {0}", x.ConfigListing)));

            // ToDictionary throws on a duplicate ConfigListing key. The lookup hands back the
            // installed objects, so callers get full version data rather than the config-only
            // stubs.
            var installedLookup = installedComsols.ToDictionary(x => x.ConfigListing, y => y);
            var matchedComsols = new List<RennetorVersion>();
            configuredComsols.ToList().ForEach(x => 
                                               {
                                                   if (installedLookup.ContainsKey(x.ConfigListing))
                                                       matchedComsols.Add(installedLookup[x.ConfigListing]);
                                               });
            if (matchedComsols.Count() > 0)
                return matchedComsols;

            _BootLog.AddToLog(@"GetUsableRennetorVersions, exiting method");
            return installedComsols;
        }

        /// <summary>
        /// Used by FilterCatalogs; returns null when no usable version exists.
        /// </summary>
        public RennetorVersion GetNewestRennetorVersion()
        {
            return GetNewestRennetorVersion(_RennetorVersions);
        }

        /// <summary>
        /// Returns null for a null or empty list. Otherwise it picks the entry whose Version equals
        /// the maximum, and ties return the first entry in list order.
        /// </summary>
        private RennetorVersion GetNewestRennetorVersion(IEnumerable<RennetorVersion> comsols)
        {
            if (comsols == default(IEnumerable<RennetorVersion>) || comsols.Count() == 0)
                return default(RennetorVersion);

            var newest = comsols.Max(x => x.Version);
            var newestRennetor = (from rennetor in comsols where rennetor.Version == newest select rennetor).FirstOrDefault();
            return newestRennetor;
        }


        /// <summary>
        /// Writes the import definitions, export definitions and part metadata of every part in the
        /// aggregate catalog to the boot log; a null or empty catalog logs nothing.
        /// </summary>
        private void EnumerateCatalogDefinitions(AggregateCatalog catalog)
        {
            if (catalog != default(AggregateCatalog)
                && catalog.Parts != default(IEnumerable<ComposablePartDefinition>)
                && catalog.Parts.Count() > 0)
            {
                catalog
                    .Parts
                    .ToList()
                    .ForEach(x => x
                                    .ImportDefinitions
                                    .ToList()
                                    .ForEach(z => _BootLog.AddToLog(string.Format(@"import definition: {0} : {1} : {2}",
                                                z.ContractName,
                                                z.Constraint,
                                                z.Cardinality
                                            )))
                                    );
                catalog
                    .Parts
                    .ToList()
                    .ForEach(x => x
                                    .ExportDefinitions
                                    .ToList()
                                    .ForEach(z => _BootLog.AddToLog(string.Format(@"export definition: {0} : {1}",
                                                    z.ContractName,
                                                    z.Metadata
                                                ))));

                catalog
                    .Parts
                    .ToList()
                    .ForEach(x => x
                                    .Metadata
                                    .ToList()
                                    .ForEach(z => _BootLog.AddToLog(string.Format(@"import definition: {0} : {1}",
                                                    z.Key,
                                                    z.Value
                                                ))));
            }
        }

        /// <summary>
        /// Builds one DirectoryCatalog for the loader's own folder and one for each immediate
        /// subfolder, logs what each loaded, then narrows them with FilterCatalogs before
        /// composing. If filtering yields null, the failure is logged and shown in the active
        /// AutoCAD editor, and the method returns without creating a container. A
        /// CompositionException is logged, flushed and rethrown, so the constructor does not
        /// complete.
        /// </summary>
        private void ComposeLiveLink()
        {
            _Root = new CompositionRoot();
            // The type-resolve handler only logs the failure and returns the requesting assembly.
            AppDomain.CurrentDomain.TypeResolve += new ResolveEventHandler(OnTypeResolve); 
            var codebase = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            var subDirs = GetSubDirectories(codebase);
            // A DirectoryCatalog scans the .dll files of one folder only, which is why each
            // subfolder gets its own catalog.
            var dc = new DirectoryCatalog(codebase);
            var directoryCatalogs = new List<DirectoryCatalog>();
            directoryCatalogs.Add(dc);
            if (subDirs != default(IEnumerable<string>)
                && subDirs.Count() > 0)
            {
                subDirs
                    .ToList()
                    .ForEach(x =>
                            {
                                dc = new DirectoryCatalog(x);
                                directoryCatalogs.Add(dc);
                            }
                        );
            }
            
            if (directoryCatalogs.Count() > 0)
                directoryCatalogs
                    .ForEach(x =>
                    {
                        _BootLog.AddToLog(string.Format("path used {0}", x.Path));
                        x.LoadedFiles.ToList().ForEach(y => _BootLog.AddToLog(string.Format("loaded file {0}", y)));
                        x.Parts.ToList().ForEach(z => _BootLog.AddToLog(string.Format("parts {0}", z.ToString())));
                    }
                    );

            var filteredCatalog = FilterCatalogs(directoryCatalogs);
            if (filteredCatalog == default(IEnumerable<FilteredCatalog>))
            {
                var message = @"Parts discovery failed. Initialization of LiveLink for RENNETOR stopped";
                _BootLog.AddToLog(message);
                // Each link is null-checked because no document or editor may be available when
                // the loader runs; the message then exists only in the boot log.
                if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager != null
                    && Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument != default(Autodesk.AutoCAD.ApplicationServices.Document)
                    && Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor != default(Autodesk.AutoCAD.EditorInput.Editor))
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(message);
                }
                return;
            }
            // The filtered catalogs are combined, so parts passing the bridge filter and parts
            // passing the version filter are composed together.
            var aggregateCatalog = new AggregateCatalog(filteredCatalog);

            _Container = new CompositionContainer(aggregateCatalog);
            
            try
            {
                _BootLog.AddToLog("attempting to compose parts");
                // Fills the imports of _Root from the aggregate catalog; a composition failure
                // surfaces as CompositionException.
                _Container.ComposeParts(_Root);
            }
            catch (CompositionException ce)
            {
                _BootLog.AddToLog(ce.ToString());
                _BootLog.AddToLog(@"a composition exception was thrown while attempting to compose the LiveLink");
                _BootLog.WriteToFile(_BootLogPath, _BootLogName);
                throw;
            }
            _BootLog.AddToLog("parts composed, initializing further");
            
            if(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager != null
                && Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument != default(Autodesk.AutoCAD.ApplicationServices.Document)
                && Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor != default(Autodesk.AutoCAD.EditorInput.Editor))
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(@"Initializing LiveLink for RENNETOR");
            }
        }

        /// <summary>
        /// Returns the immediate child folders only. It returns null for a null or empty path and
        /// for the three caught exception types, and ComposeLiveLink treats that null as no
        /// subfolders. DirectoryNotFoundException derives from IOException, so it also yields null;
        /// other exceptions propagate.
        /// </summary>
        private string[] GetSubDirectories(string rootPath)
        {
            var result = default(string[]);
            if (rootPath == null || rootPath.Length == 0)
                return default(string[]);

            try
            {
                result = Directory.GetDirectories(rootPath);
            }
            catch (UnauthorizedAccessException uae)
            {
                _BootLog.AddToLog(uae.ToString());
                _BootLog.AddToLog(string.Format(@"an unauthorized access exception was thrown attempting to get subdirectories from root {0}", rootPath));
                return default(string[]);
            }
            catch (PathTooLongException ptle)
            {
                _BootLog.AddToLog(ptle.ToString());
                _BootLog.AddToLog(string.Format(@"a path too long exception was thrown attempting to get subdirectories from root {0}", rootPath));
                return default(string[]);
            }
            catch (IOException ioe)
            {
                _BootLog.AddToLog(ioe.ToString());
                _BootLog.AddToLog(string.Format(@"an IO exception was thrown attempting to get subdirectories from root {0}", rootPath));
                return default(string[]);
            }
            return result;
        }

        /// <summary>
        /// Logs the list size, then each part with its export contract names and their metadata and
        /// its import contract names and constraints; a null list logs nothing.
        /// </summary>
        private void GetFilteredCatalogPartDefinitions( List<FilteredCatalog> fc )
        {
            if (fc != default(List<FilteredCatalog>))
            {
                _BootLog.AddToLog(string.Format("filtered catalog size {0}", fc.Count()));
                if (fc.Count() > 0)
                    fc.ForEach(x => x.Parts.ToList().ForEach(z =>
                        {
                            _BootLog.AddToLog(string.Format("Part: {0}", z.ToString()));
                            z.ExportDefinitions.ToList().ForEach(y =>
                                {
                                    _BootLog.AddToLog(string.Format("Export definition: {0}", y.ContractName));
                                    y.Metadata.ToList().ForEach(a => 
                                        { _BootLog.AddToLog(string.Format("Export definition metadata: {0} : {1}", a.Key, a.Value)); });
                                });
                            z.ImportDefinitions.ToList().ForEach(y => _BootLog.AddToLog(string.Format("Import definition: {0} : {1}", y.ContractName, y.Constraint.ToString())));
                        }
                        ));
            }
        }

        /// <summary>
        /// Logs the usable version listings, then each catalog's path, full path and part metadata;
        /// a null or empty argument is skipped.
        /// </summary>
        private void GetDiscoveryResults(IEnumerable<DirectoryCatalog> dc, IEnumerable<string> cv)
        {
            if (cv != default(IEnumerable<string>) && cv.Count() > 0)
                cv.ToList().ForEach(x => _BootLog.AddToLog(string.Format("rennetor versions {0}", x)));
            if (dc != default(IEnumerable<DirectoryCatalog>) && dc.Count() > 0)
            {
                dc.ToList().ForEach(x => _BootLog.AddToLog(string.Format("directory catalog path {0}", x.Path)));
                dc.ToList()
                  .ForEach(x =>
                           {
                               _BootLog.AddToLog(string.Format("dc {0}", x.FullPath));
                               x.Parts.ToList().ForEach(z => z.Metadata.ToList().ForEach(a =>
                                                                                             _BootLog.AddToLog(
                                                                                                 string.Format(
                                                                                                     "directory catalog part metadata: {0}",
                                                                                                     a))));
                           });
            }
        }
        
        /// <summary>
        /// Chooses the filtering approach. When no usable Rennetor version exists, parts are picked
        /// by the highest version tag that every discovered part carries; otherwise they are picked
        /// by the newest usable version. A null argument throws ArgumentNullException.
        /// </summary>
        private IEnumerable<FilteredCatalog> FilterCatalogs(IEnumerable<DirectoryCatalog> directoryCatalogs)
        {
            if (directoryCatalogs == default(IEnumerable<DirectoryCatalog>))
                throw new ArgumentNullException(@"directoryCatalogs");
            var dc = default(IEnumerable<DirectoryCatalog>);
            dc = directoryCatalogs;
            _BootLog.AddToLog("FilterCatalogs, entering method");
            var result = default(List<FilteredCatalog>);
            _BootLog.AddToLog(string.Format("number of rennetor versions detected: {0}", _RennetorVersions.Count()));
            var newestRennetor = GetNewestRennetorVersion();
            if (newestRennetor == default(RennetorVersion))
            {
                result = GetDefaultPartsCatalog(dc);
                return result;
            }

            result = GetMatchingPartsCatalog(dc, newestRennetor);
            GetFilteredCatalogPartDefinitions(result);
            _BootLog.AddToLog("FilterCatalogs, exiting method");
            return result;
            
        }

        /// <summary>
        /// Both filters run over one AggregateCatalog spanning all directory catalogs. The bridge
        /// filter keeps parts whose "Bridge" metadata equals the listing of any usable version. The
        /// type filter keeps non-bridge parts whose "RennetorVersion" equals the newest listing.
        /// Example: usable listings 5.3 and 5.4 with 5.4 newest keep bridges tagged 5.3 or 5.4, but
        /// only non-bridge parts tagged 5.4.
        /// </summary>
        private List<FilteredCatalog> GetMatchingPartsCatalog(IEnumerable<DirectoryCatalog> dc, RennetorVersion newestRennetor)
        {
            var allBridgesCatalog = default(FilteredCatalog);
            var newestTypesCatalog = default(FilteredCatalog);
            _BootLog.AddToLog(string.Format(@"Newest Rennetor Version detected: {0}", newestRennetor.ConfigListing));
            // cv is a deferred query over _RennetorVersions; the bridge filter re-enumerates it
            // each time a part is tested.
            var cv = _RennetorVersions.Select(x => x.ConfigListing);
            GetDiscoveryResults(dc, cv);

            var result = default(List<FilteredCatalog>);
            // The one-element array makes the ForEach body run exactly once, assigning both
            // filtered catalogs.
            new[] { new AggregateCatalog(dc) }
                .ToList()
                .ForEach(z => 
                    {
                        allBridgesCatalog = new FilteredCatalog(z, x => x.Metadata.ContainsKey(@"Bridge") && cv.Contains((string)x.Metadata[@"Bridge"]));
                        newestTypesCatalog = new FilteredCatalog(z, x => (x.Metadata.ContainsKey(@"RennetorVersion") && (string)x.Metadata[@"RennetorVersion"] == newestRennetor.ConfigListing) && (x.Metadata.ContainsKey(@"Bridge") == false));
                    });
            if(newestTypesCatalog != default(FilteredCatalog) && allBridgesCatalog != default(FilteredCatalog))
                result = new List<FilteredCatalog>{ allBridgesCatalog, newestTypesCatalog };
            return result;
        }

        /// <summary>
        /// Runs when no usable Rennetor version is known. If some version tag is carried by every
        /// discovered part, it keeps bridges with any "Bridge" key plus the non-bridge parts tagged
        /// with the highest such tag. If no tag qualifies, it returns one catalog that accepts
        /// every part and does no bridge filtering.
        /// </summary>
        private List<FilteredCatalog> GetDefaultPartsCatalog(IEnumerable<DirectoryCatalog> dc)
        {
            var result = default(List<FilteredCatalog>);
            _BootLog.AddToLog(@"newest Rennetor version returned null");
            var latestPartNumber = GetHighestPartNumberSet(dc);
            _BootLog.AddToLog(string.Format(@"retrieved latest part number: {0}", latestPartNumber));
            var allBridgesCatalog = default(FilteredCatalog);
            var newestTypesCatalog = default(FilteredCatalog);
            if (!String.IsNullOrEmpty(latestPartNumber))
            {
                _BootLog.AddToLog(@"building filtered catalogs");
                new[] { new AggregateCatalog(dc) }
                    .ToList()
                    .ForEach(z => 
                        {
                            allBridgesCatalog = new FilteredCatalog(z, x => x.Metadata.ContainsKey(@"Bridge"));
                            newestTypesCatalog = new FilteredCatalog(z, x => (x.Metadata.ContainsKey(@"RennetorVersion") && (string)x.Metadata[@"RennetorVersion"] == latestPartNumber) && (x.Metadata.ContainsKey(@"Bridge") == false));
                        });
            }
            else
            {
                _BootLog.AddToLog(@"no part numbers found for filtering, returning all found parts");
                new[] { new AggregateCatalog(dc) }
                    .ToList()
                    .ForEach(z => newestTypesCatalog = new FilteredCatalog(z, x => true));
                // allBridgesCatalog stays null in this branch, so the check below is skipped and
                // this single-catalog list is what is returned.
                result = new List<FilteredCatalog> { newestTypesCatalog };
            }
            if (newestTypesCatalog != default(FilteredCatalog) && allBridgesCatalog != default(FilteredCatalog))
            {
                GetPartsDescription(newestTypesCatalog, allBridgesCatalog);
                result = new List<FilteredCatalog> { allBridgesCatalog, newestTypesCatalog };
            }
            return result;
        }


        /// <summary>
        /// Logging only: the bridge part count and each bridge part's metadata, then the part count
        /// of the type catalog.
        /// </summary>
        private void GetPartsDescription(FilteredCatalog newestTypesCatalog, FilteredCatalog allBridgesCatalog)
        {
            if (allBridgesCatalog != default(FilteredCatalog) && allBridgesCatalog.Parts != default(IEnumerable<ComposablePartDefinition>) && allBridgesCatalog.Parts.Count() > 0)
            {
                _BootLog.AddToLog(string.Format("all bridges catalog {0}", allBridgesCatalog.Parts.Count()));
                allBridgesCatalog.Parts.ToList().ForEach(x => x.Metadata.ToList().ForEach(z => _BootLog.AddToLog(@"allbridgescatalog part metadata " + z.ToString())));
                
            }
            if (newestTypesCatalog != default(FilteredCatalog) && newestTypesCatalog.Parts != default(IEnumerable<ComposablePartDefinition>))
            {
                _BootLog.AddToLog(string.Format("neweset catalog {0}", newestTypesCatalog.Parts.Count()));
            }
        }
        
        /// <summary>
        /// Folds PartNumberComparer.Max over the distinct "RennetorVersion" tags, starting from the
        /// first entry. It returns an empty string when dc is null or no part carries the tag.
        /// </summary>
        private string GetLatestPartNumber(IEnumerable<DirectoryCatalog> dc)
        {
            _BootLog.AddToLog(@"GetLatestPartNumber(), entering method");
            var latestPartNumber = string.Empty;
            
            var partNumbers = new List<string>();
            if (dc != default(IEnumerable<DirectoryCatalog>))
            {
                partNumbers = GetPartNumbers(dc);
                _BootLog.AddToLog("found all part numbers");
                if (partNumbers.Count > 0)
                {
                    _BootLog.AddToLog(string.Format(@"getting highest part numbers {0}", partNumbers.Count.ToString()));
                    var partNumberComparer = new PartNumberComparer();
                    var result = partNumbers[0];
                    for (int i = 1; i < partNumbers.Count(); i++)
                    {
                        result = partNumberComparer.Max(partNumbers[i], result);
                    }
                    _BootLog.AddToLog(string.Format(@"highest part number: {0}", result));
                    latestPartNumber = result;
                }
            }
                _BootLog.AddToLog(@"GetLatestPartNumber(), returning");
                return latestPartNumber;
        }

        /// <summary>
        /// Finds the highest version tag that every discovered part carries. Parts are keyed by
        /// their ToString text and collect their "RennetorVersion" values. A tag counts as complete
        /// only if every key's list contains it, and a part with no tag still gets an empty list,
        /// which leaves no tag complete. Example: part P tagged 1 and 2 and part Q tagged 2: tag 1
        /// is missing for Q, leaving {2}, so "2" is returned. An empty string means no complete
        /// tag.
        /// </summary>
        private string GetHighestPartNumberSet(IEnumerable<DirectoryCatalog> dc)
        {
            _BootLog.AddToLog("GetHighestPartNumberSet(), entering method");
            var latestPartNumber = string.Empty;
            
            var partVersionDictionary = new Dictionary<string, List<string>>();
            // Both sets order and de-duplicate through PartNumberComparer, so Max is the highest
            // by that comparer rather than by plain string order.
            var sortedVersionSet = new SortedSet<string>(new PartNumberComparer());
            var completeVersionSet = new SortedSet<string>(new PartNumberComparer());
            dc
                .ToList()
                .ForEach(x => 
                {
                    x
                        .Parts
                        .ToList()
                        .ForEach(z => 
                        {
                            // Parts with identical ToString text in different folders share one
                            // key and pool their tags.
                            if (partVersionDictionary.ContainsKey(z.ToString()) == false)
                            {
                                _BootLog.AddToLog(string.Format(@"adding key to dictionary: {0}", z));
                                partVersionDictionary.Add(z.ToString(), new List<string>());
                            }
                            // Tags with empty text are ignored, so they neither become candidates
                            // nor count toward a part's list.
                            if (z.Metadata.ContainsKey(@"RennetorVersion") && z.Metadata[@"RennetorVersion"].ToString().Length > 0)
                            {
                                _BootLog.AddToLog(string.Format(@"{0} : {1}", z, (string)z.Metadata[@"RennetorVersion"]));
                                sortedVersionSet.Add(z.Metadata[@"RennetorVersion"].ToString());
                                if (partVersionDictionary[z.ToString()].Contains(z.Metadata[@"RennetorVersion"].ToString()) == false)
                                {
                                    _BootLog.AddToLog(string.Format("adding part number to list: {0}", z.Metadata[@"RennetorVersion"].ToString()));
                                    partVersionDictionary[z.ToString()].Add(z.Metadata[@"RennetorVersion"].ToString());
                                }
                            }
                        });
                });
            if (sortedVersionSet.Count() > 0)
            {
                _BootLog.AddToLog(string.Format("found {0} sets",sortedVersionSet.Count()));
                var set = true;
                sortedVersionSet
                    .ToList()
                    .ForEach(x =>
                        {
                            partVersionDictionary
                            .ToList()
                            .ForEach(z => 
                                    { 
                                        // One part lacking the candidate tag is enough to exclude
                                        // it.
                                        if (z.Value.Contains(x) == false)
                                            set = false;
                                    });
                            if(set)
                                completeVersionSet.Add(x);
                            // Resets the flag so each candidate tag starts out as complete.
                            set = true;
                        });
            }
            if (completeVersionSet.Count() > 0)
                latestPartNumber = completeVersionSet.Max;
            
            _BootLog.AddToLog("GetHighestPartNumberSet(), exiting method");
            return latestPartNumber;
        }

        /// <summary>
        /// Collects the distinct "RennetorVersion" values in first-seen order across all catalogs,
        /// skipping parts without the key; a null dc gives an empty list.
        /// </summary>
        private List<string> GetPartNumbers(IEnumerable<DirectoryCatalog> dc)
        {
            var result = new List<string>();
            if (dc != default(IEnumerable<DirectoryCatalog>))
            {
                dc
                    .ToList()
                    .ForEach(x =>
                    {
                        x
                            .Parts
                            .ToList()
                            .ForEach(z =>
                            {
                                if (z.Metadata.ContainsKey(@"RennetorVersion"))
                                {
                                    _BootLog.AddToLog(string.Format("{0} : {1}", z, (string)z.Metadata["RennetorVersion"]));
                                    if (result.Contains(z.Metadata[@"RennetorVersion"]) == false)
                                    {
                                        _BootLog.AddToLog(string.Format("adding part number to list: {0}", (string)z.Metadata[@"RennetorVersion"]));
                                        result.Add((string)z.Metadata[@"RennetorVersion"]);
                                    }
                                }
                            });
                    });
            }
            return result;
        }
        
        #region Parent Implementation




        /// <summary>
        /// Does not search for the type; it logs the failure details and hands resolution back to
        /// the assembly that asked.
        /// </summary>
        private Assembly OnTypeResolve(object sender, ResolveEventArgs e)
        {
            _BootLog.AddToLog( string.Format(@"type resolve failure: {0} : {1} : {2}", e.Name, e.RequestingAssembly, e) );
            return e.RequestingAssembly;
        }

        /// <summary>
        /// Writes a completion marker to the boot log and does nothing else.
        /// </summary>
        public void OnImportsSatisfied()
        {
            _BootLog.AddToLog(@"all imports satisfied -- MEF composition complete");
        }

        #endregion //Parent Implementation

    }
}
