/*
 * Turns ink drawn on the layer into recognized objects and forwards each one as a drop. The
 * constructor attaches an NInkRecognizer to the inner ink canvas. Activate starts it in
 * RecordMode, and DeActivate clears the ink and stops it, saving the record.
 */
using System.Windows;

using System.Windows.Controls;
using TELVAREN.Utils.Recognition;

using TELVAREN.WPF.Controls.DropLayer;

namespace TELVAREN.QUATELOR.ScratchPad.DropLayer
{
    public class InkRecognitionLayer : InkLayer
    {
        NInkRecognizer Reco;
        /// <summary>
        /// Read only when Activate starts recording, so it must be set before activating.
        /// </summary>
        public InkRecordMode RecordMode { get; set; }
        public InkRecognitionLayer() : base()
        {
            this.Reco = new NInkRecognizer((InkCanvas)this.InnerInkCanvas);
            this.IsPostSmoothingEnabled = false;
            this.RecordMode = InkRecordMode.OnLine;
            this.Reco.InkRecognized += Reco_InkRecognized;
            this.InnerInkCanvas.DeleteStrokeOnRelease = false;
            this.DropEnabled = false;
        }

        private void Reco_InkRecognized(object sender, InkRecognizedEventArgs args)
        {
            if (args.RecognizedObject != null)
            {
                this.OnDropped(this, new DropLayerEventArgs(args.RecognizedObject));
            }

            // Strokes are cleared after every recognition, whether or not anything was recognized.
            this.InnerInkCanvas.ClearStrokes();
        }

        public override void Activate()
        {
            base.Activate();
            this.Reco.StartToRecord(RecordMode);
        }

        public override void DeActivate()
        {
            base.DeActivate();
            if(this.InnerInkCanvas != null)
            {
                this.InnerInkCanvas.ClearStrokes();
            }

            if(this.Reco != null)
            {
                Reco.StopToRecord(saveRecord: true);
            }
        }
    }
}
