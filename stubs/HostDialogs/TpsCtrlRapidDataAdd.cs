// Stand-in for the host's "new RAPID data" dialog (DRAVEVIO.Robotics.Tps.Windows.Forms): declares new data in the simulated controller.
using System;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Dcl.Simulation;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// Asks for the name and value of a new data instance; OK declares it in the given module.
    /// </summary>
    public class TpsCtrlRapidDataAdd : TpsCtrlRapidDataDialog
    {
        private readonly TextBox _nameBox;
        private string _dataType = string.Empty;
        private string _module = string.Empty;

        public TpsCtrlRapidDataAdd()
        {
            Text = "New data";
            _nameBox = AddField("Name:", 1);
            AddValueField("Value:", 5);
            LabelAction.Text = "Enter the name and the value, then tap OK.";
        }

        /// <summary>The URL of a module of the task that can take new data, or "" when there is none.</summary>
        public static string GetValidDeclaringModule(string taskUrl)
        {
            return SimController.Current.GetValidDeclaringModule(taskUrl);
        }

        /// <summary>The text of the name field.</summary>
        public string NameText
        {
            get { return _nameBox.Text; }
            set { _nameBox.Text = value; }
        }

        /// <summary>Sets the type and the declaring module; proposes a free name and the type's default value.</summary>
        public void Init(string dataTypeName, string declaringModule, string dataTypeUrl)
        {
            _dataType = dataTypeName;
            _module = declaringModule;
            Text = "New " + dataTypeName;
            LabelDescription.Text = declaringModule;
            LabelItemType.Text = "Data type:";
            LabelItem.Text = dataTypeName;
            NameText = SimController.Current.ProposeName(dataTypeName, declaringModule);
            ValueText = RapidValue.DefaultValue(dataTypeName);
        }

        protected override void Apply()
        {
            SimController.Current.DeclareData(_dataType, _module, NameText.Trim(), ValueText.Trim());
        }
    }
}
