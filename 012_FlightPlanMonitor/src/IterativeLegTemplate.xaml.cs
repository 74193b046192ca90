/*
 * Shows one iterative leg in an editable panel and turns the operator's edits into an XML update
 * fragment. The constructor fills the labels, fills the first and last combo boxes with the ids of
 * the loop body, and sets the iteration count. Only after that does SetEvents attach the change
 * handlers, so the initial filling raises nothing. Each later edit rebuilds the fragment through
 * GetUpdateString and raises NewUpdate, with the leg id as sender and the fragment in a
 * LegEventArg.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FlightPlan;

namespace FlightPlanMonitor{
    /// <summary>
    /// Interaction logic for IterativeLegTemplate.xaml
    /// </summary>
    public partial class IterativeLegTemplate : UserControl,LegTemplate{
        // Fields
        private IterativeLeg leg;
        public event EventHandler NewUpdate;

        //Constructor
        public IterativeLegTemplate(IterativeLeg leg){
            InitializeComponent();
            this.leg = leg;
            lblId.Content=leg.id;
            lblType.Content=leg.GetType();
            if(leg.next!=null)lblNext.Content=leg.next.id;
            if(leg.parent!=null)lblParent.Content=leg.parent.id;
            if(leg.prev!=null)lblPrev.Content = leg.prev.id;
            // Both combo boxes list the same body ids. A firstId or lastId not among them leaves
            // that box's SelectedItem null.
            foreach(Leg n in leg.body){cmbFirstLeg.Items.Add(n.id);cmbLastLeg.Items.Add(n.id);}
            cmbLastLeg.SelectedItem=leg.lastId;
            cmbFirstLeg.SelectedItem=leg.firstId;
            if(leg.cond!=null)lblLegCondition.Content=leg.cond.CondId;
            txtIterations.Text=leg.upperBound.ToString();
            SetEvents();
        }

        #region FlightPlanImplementation

        /// <summary>
        /// Only values that differ from the leg are written. For example, leg L1 with upperBound 3,
        /// the text changed to 5 and both combos unchanged gives the opening leg tag, a
        /// tab-indented upperBound line holding 5, and the closing tag. With no differences only
        /// the bare opening tag was built, so an empty string is returned.
        /// </summary>
        public string GetUpdateString(){
            string update="<leg targetId=\""+leg.id+"\" xsi:type=\"fp:IterativeLeg\">\n";
            // With nothing selected, SelectedItem.ToString() throws, and Content_Change then
            // catches it and raises nothing.
            if(leg.firstId!=null)if(cmbFirstLeg.SelectedItem.ToString()!=leg.firstId)update+="\t<first>"+cmbFirstLeg.SelectedItem.ToString()+"</first>\n";
            if(leg.firstId==null)if(cmbFirstLeg.SelectedItem.ToString()!=string.Empty)update+="\t<first>"+cmbFirstLeg.SelectedItem.ToString()+"</first>\n";
            if(leg.lastId!=null)if(cmbLastLeg.SelectedItem.ToString()!=leg.lastId)update+="\t<last>"+cmbLastLeg.SelectedItem.ToString()+"</last>\n";
            if(leg.lastId==null)if(cmbLastLeg.SelectedItem.ToString()!=string.Empty)update+="\t<last>"+cmbLastLeg.SelectedItem.ToString()+"</last>\n";
            // The count is compared as text, so 03 against 3 counts as a change. A cleared box
            // writes nothing.
            if(leg.upperBound.ToString()!=txtIterations.Text)if(txtIterations.Text != string.Empty)update+="\t<upperBound>"+txtIterations.Text+"</upperBound>\n";
            if(update=="<leg targetId=\""+leg.id+"\" xsi:type=\"fp:IterativeLeg\">\n")return string.Empty;
            update+="</leg>\n";
            return update;
        }

        #endregion

        #region LegTemplateImplementation

        public string LegID {
            get{return leg.id;}}

        public string StageID {
            get{return leg.id;}}

        #endregion

        private void SetEvents(){
            cmbFirstLeg.SelectionChanged+=new SelectionChangedEventHandler(Content_Change);
            cmbLastLeg.SelectionChanged+=new SelectionChangedEventHandler(Content_Change);
            txtIterations.TextChanged+=new TextChangedEventHandler(Content_Change);
        }

        private void Content_Change(object sender,EventArgs e){
            string update;
            // If building the fragment throws, this edit raises no NewUpdate at all.
            try{update=GetUpdateString();}
            catch{return;}
            // The update can be empty, which means the panel now matches the leg.
            if(NewUpdate!=null)NewUpdate(leg.id,new LegEventArg{update=update});
        }
    }

    /// <summary>
    /// update holds the fragment from GetUpdateString and may be empty.
    /// </summary>
    public class LegEventArg:EventArgs{public string update;}
}
