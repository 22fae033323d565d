/*
 * Keeps five keyboard settings of the drive as doubles keyed by property name, each mapped to a
 * function variable id, and shows them to bindings. Refresh is called once by the owner when the
 * page opens and then by its timer on a thread-pool thread. For each key it asks the agent to read
 * the variable, then copies the agent's stored value into the property. StartEdit and FinishedEdit
 * bracket a user's edit so that this copy skips the field while it is being typed. The lock on
 * _editingKeys makes the check of the editing set and the value update one step, so a StartEdit
 * cannot land between them.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Garrovel.FunctionChart.View.Pages.CmdSource;
using Garrovel.ProjectAgent;
using Prism.Mvvm;

namespace Garrovel.FunctionChart.ViewModel
{
    /// <summary>
    /// The keyboard settings of the module, each the function variable "FunctionDiagram_" + key.
    /// A field being edited is left alone by Refresh; finishing its edit writes it to the drive and
    /// shows the drive's value again.
    /// </summary>
    public class CmdKeyboardViewModel : BindableBase
    {
        /// <summary>
        /// Maps each property name to its function variable id. Its keys are the only ones the edit
        /// methods accept and the only ones in _values, so a new setting needs both an entry here
        /// and a property below.
        /// </summary>
        private static readonly Dictionary<string, string> FunctionVariableIds = new Dictionary<string, string>
        {
            { nameof(RunLedUpperDisplay), Constants.RunLedUpperDisplay },
            { nameof(StopLedUpperDisplay), Constants.StopLedUpperDisplay },
            { nameof(OutputDisplayFilterCoeff), Constants.OutputDisplayFilterCoeff },
            { nameof(KeyboardDefaultFreqAddr), Constants.KeyboardDefaultFreqAddr },
            { nameof(KeyboardRealtimeFreqAddr), Constants.KeyboardRealtimeFreqAddr },
        };

        private readonly CmdSourceViewModel _owner;
        /// <summary>
        /// Concurrent because Refresh writes from a timer thread while bindings read and write from
        /// the UI thread. Every key is filled with 0.0 in the constructor, so a getter never misses
        /// before the first read.
        /// </summary>
        private readonly ConcurrentDictionary<string, double> _values;
        private readonly HashSet<string> _editingKeys = new HashSet<string>();

        public CmdKeyboardViewModel(CmdSourceViewModel owner)
        {
            _owner = owner;
            _values = new ConcurrentDictionary<string, double>(FunctionVariableIds.Keys.ToDictionary(key => key, key => 0.0));
        }

        internal CmdKeyboardPage Control { get; set; }

        /// <summary>
        /// The setter passes no key, so CallerMemberName supplies the property's own name, which is
        /// the dictionary key; for example, setting RunLedUpperDisplay stores under
        /// "RunLedUpperDisplay".
        /// </summary>
        public double RunLedUpperDisplay { get => _values[nameof(RunLedUpperDisplay)]; set => SetValue(value); }

        public double StopLedUpperDisplay { get => _values[nameof(StopLedUpperDisplay)]; set => SetValue(value); }

        public double OutputDisplayFilterCoeff { get => _values[nameof(OutputDisplayFilterCoeff)]; set => SetValue(value); }

        public double KeyboardDefaultFreqAddr { get => _values[nameof(KeyboardDefaultFreqAddr)]; set => SetValue(value); }

        public double KeyboardRealtimeFreqAddr { get => _values[nameof(KeyboardRealtimeFreqAddr)]; set => SetValue(value); }

        public void StartEdit(string key)
        {
            lock (_editingKeys)
            {
                // A key outside the map is ignored, so an unknown name never blocks a field's
                // refresh.
                if (FunctionVariableIds.ContainsKey(key))
                {
                    _editingKeys.Add(key);
                }
            }
        }

        public void FinishedEdit(string key)
        {
            if (!FunctionVariableIds.TryGetValue(key, out string id))
            {
                return;
            }
            // The key is released before the write, so that the ShowDriveValue call that follows
            // is allowed to replace the typed value with the drive's value.
            lock (_editingKeys)
            {
                _editingKeys.Remove(key);
            }
            // Writes the value the binding last stored for this key.
            ProjectAgentContainer.ProjectAgent.VarManagerAgent.WriteFunctionVar(_owner.ModuleGuid, id, _values[key], true);
            ShowDriveValue(key);
        }

        /// <summary>
        /// Reads every field from the drive and shows those not being edited.
        /// </summary>
        public void Refresh()
        {
            foreach (var key in FunctionVariableIds.Keys)
            {
                // The return of the read is not used; ShowDriveValue then takes the value from the
                // agent's stored function variable.
                ProjectAgentContainer.ProjectAgent.VarManagerAgent.ReadFunctionVar(_owner.ModuleGuid, FunctionVariableIds[key], false);
                ShowDriveValue(key);
            }
        }

        private void ShowDriveValue(string key)
        {
            var variable = ProjectAgentContainer.ProjectAgent.VarManagerAgent.GetFunctionVariable(_owner.ModuleGuid, FunctionVariableIds[key]);
            lock (_editingKeys)
            {
                // A missing variable leaves the shown value unchanged. The update happens inside
                // the lock, so a field whose edit starts meanwhile is not overwritten.
                if (variable != null && !_editingKeys.Contains(key))
                {
                    SetValue(variable.Value, key);
                }
            }
        }

        /// <summary>
        /// Stores the value and then raises PropertyChanged for the same name, so the binding reads
        /// back what was just stored.
        /// </summary>
        private void SetValue(double value, [CallerMemberName] string key = null)
        {
            _values[key] = value;
            RaisePropertyChanged(key);
        }
    }
}
