/*
 * Runs project imports and dispatches single data items to import commands. When it is built, it
 * uses reflection to find every concrete IImportCommandFactory in the assembly that declares that
 * interface. ImportItems and ImportItemsAsync ask the first factory that can handle an item to
 * create a command, set the command's item and project, and execute it. ImportAsync picks an
 * importer by source (local assets, sketch or cloud) and drives the progress monitor while it
 * runs. It turns every failure into a logged error and a false result.
 */
using Talneto.LanraTix.Geology.Unity.Importers;
using Talneto.LanraTix.Geology.Unity.Serialization;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Geology.Unity.Views;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Commands.Import;
using Talneto.LanraTix.Platform.Core.Data;
using Talneto.LanraTix.Platform.Core.Imports;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Serialization;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Unity.Mathematics;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Unity.Services.Interfaces
{
    public sealed class ImportService : IImportService
    {
        readonly List<IImportCommandFactory> m_importCommands;
        private ISerializationManager m_serializationManager;
        public ImportService(ISerializationManager serializationManager)
        {
            m_serializationManager = serializationManager;

            // Only this one assembly is scanned, so factories declared in other assemblies are not
            // found.
            Type targetType = typeof(IImportCommandFactory);
            // Each type needs a public parameterless constructor. A type whose construction throws
            // becomes null and is dropped by OfType, so one failing factory does not stop the
            // service from being built.
            m_importCommands =
                                targetType.Assembly
                                     .GetTypes()
                                .Where(x => !x.IsAbstract && !x.IsInterface)
                                        .Where(x => targetType.IsAssignableFrom(x))
                                 .Select(x => { try { return Activator.CreateInstance(x); } catch { return null; } })
                                 .OfType<IImportCommandFactory>()
                                 .ToList();
        }

        private delegate Task<bool> ImportDelegate(ProjectViewModel model, Action<ProgressModel> progress, CancellationToken token);

        public async Task<bool> ImportAsync(IMPORTTYPE importType, IProjectViewModel viewModel, IProgressMonitorService monitorService, CancellationToken token)
        {
            // This is null when the view model is not a ProjectViewModel, and the importers then
            // receive null.
            var projectViewModel = viewModel as ProjectViewModel;
            // Wraps a progress-reporting importer: starts the loading indicator and stops it
            // when a progress report with Done set arrives or when the importer throws.
            async Task<bool> AsyncImportDelegate(ImportDelegate ImportAsync)
            {
                monitorService.StartLoading();
                try
                {
                    // A report with Done set finalizes the import and stops the indicator without
                    // forwarding a value; every other report passes its Progress to the monitor.
                    // Stopping the indicator after success therefore depends on the importer
                    // sending a Done report.
                    var result = await ImportAsync(projectViewModel, x =>
                    {
                        if (x.Done)
                        {
                            FinalizeImport();
                            monitorService.StopLoading();
                            return;
                        }
                        monitorService.ProgressUpdate(x.Progress);
                    }, token);
                    return result;
                }
                catch
                {
                    // The indicator is stopped before rethrowing so that the outer catch logs the
                    // failure with the monitor no longer loading.
                    monitorService.StopLoading();
                    throw;
                }
            }

            try
            {
                switch (importType)
                {
                    case IMPORTTYPE.LOCAL:
                        ImportFromAssets importFromAssets = new ImportFromAssets(this);
                        return await AsyncImportDelegate(importFromAssets.ImportAsync);
                    case IMPORTTYPE.SKETCH:
                        ImportFromSketch importFromSketch = new ImportFromSketch(this);
                        // The sketch importer takes no progress callback or token, so this path
                        // shows no loading indicator and cannot be cancelled here. It is finalized
                        // right after it completes.
                        var result = await importFromSketch.ImportAsync(projectViewModel);
                        FinalizeImport();
                        return result;
                    case IMPORTTYPE.CLOUD:
                        ImportFromCloud importFromCloud = new ImportFromCloud(m_serializationManager);
                        return await AsyncImportDelegate(importFromCloud.ImportAsync);
                    default:
                        // An unknown import type falls into the catch below and ends as a logged
                        // false result.
                        throw new InvalidOperationException();
                }
            }
            catch (Exception ex)
            {
                // Any exception that reaches here is logged, including OperationCanceledException
                // from the token, and the method returns false instead of rethrowing.
                Debug.LogError($"[IMPORTER]:{ex}");
            }
            return false;
        }



        private void FinalizeImport()
        {
        }
        public void ImportItems(DataItem item, IProject project, Action<ProgressModel> itemProgress = null, CancellationToken token = default)
        {
            // Select is lazy and FirstOrDefault stops at the first match, so only the winning
            // factory's Create runs. Each call gets a fresh command, and the winner depends on the
            // order of discovery.
            var importCommand = m_importCommands
                           .Where(x => x.CanHandle(item))
                           .Select(x => x.Create())
                           .FirstOrDefault();

            if (importCommand == null)
            {
                // Having no matching factory is not treated as an error; the item is skipped with
                // a warning.
                Debug.LogWarning("No importer registered for: " + item.Model.Type);
                return;
            }
            // Cancellation is checked once, before execution, because the synchronous Execute
            // receives no token.
            token.ThrowIfCancellationRequested();
            importCommand.DataItem = item;
            importCommand.Project = project;
            importCommand.Execute();
        }

        public async Task ImportItemsAsync(DataItem item, IProject project, Action<ProgressModel> itemProgress = null, CancellationToken token = default)
        {
            // This uses the same lookup as ImportItems, but here the token also reaches
            // ExecuteAsync, so the command can observe cancellation while it runs.
            var importCommand = m_importCommands
                                      .Where(x => x.CanHandle(item))
                                      .Select(x => x.Create())
                                      .FirstOrDefault();
            if (importCommand == null)
            {
                Debug.LogWarning("No importer registered for: " + item.Model.Type);
                return;
            }
            if (item == null)
            {
                Debug.LogError(" null item ");
                return;
            }
            token.ThrowIfCancellationRequested();
            importCommand.DataItem = item;
            importCommand.Project = project;
            await importCommand.ExecuteAsync(token);
        }
    }
}
