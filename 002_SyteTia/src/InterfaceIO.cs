using System;
using System.Linq;



namespace SyteTia
{
    public abstract class InterfaceIO
    {
        public const int TIMER_INTERVAL = 100;
        /// <summary>
        /// Checked by the acquisition loop each step; clearing it ends the loop after its current
        /// step.
        /// </summary>
        protected bool processRunning;

        public const int NB_INPUTS = 4;
        public const int NB_OUTPUTS = 2;
        public const int NB_CHANNELS = 4;
        public const int NB_DIGITAL_INPUTS = 4;
        public const int NB_DIGITAL_OUTPUTS = 2;
        /// <summary>
        /// Inputs are reported in -MAX_VOLTAGE..+MAX_VOLTAGE, a span equal to VOLTAGE_RANGE.
        /// </summary>
        public const float MAX_VOLTAGE = 2.5f;
        public const float VOLTAGE_RANGE = 5.0f;

        /// <summary>
        /// Méthode à appeler pour démarrer le process. Exception si il y a un problème avec le matériel
        /// </summary>
        /// <exception cref="System.Security.SecurityException"> Pas la permission d'accéder au matériel</exception>
        /// <exception cref="System.Runtime.InteropServices.ExternalException"> Erreur matériel</exception>
        /// <exception cref="System.ApplicationException"> Erreur matériel</exception>
        public abstract bool startProcess();

        /// <summary>
        /// Méthode à appeler pour arrêter le process (la boucle d'acquisition ) en toute sécurité.
        /// </summary>
        public abstract void stopProcess();

        /// <summary>
        /// Evénement levé dès que acqLoop a terminé ses calculs.    
        /// </summary>
        public event DataReadyEventHandler dataReady;

        /// <summary>
        /// Méthode à appeler lors de dataReady pour envoyer tous les abonnés à l'événement
        /// </summary>
        /// <param name="e">Les données à envoyer</param>
        public virtual void onDataReady(EventArgs e)
        {
            // Raised on the acquisition thread, so handlers run off the UI thread.
            if (dataReady != null)
                dataReady(this, e);
        }

        public abstract float[] getInputs();
        public abstract void setOutputs(float[] outputs);

        public abstract void toggleDigitalOutput(int indexDO, bool digitalOutput);

        public abstract bool[] getDigitalInputs();

        public abstract MineNoFlagEnum getFlags();

        public virtual bool isProcessRunning()
        {
            return processRunning;
        }

        protected static float min0Max1(float p)
        {
            // Clamps to the 0..1 range the simulation blocks use.
            return Math.Min(1, Math.Max(0, p));
        }
    }
}
