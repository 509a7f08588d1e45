namespace Scanalyzer.Base_Generics
{
    /// <summary>
    /// Runs a piece of scanner work while the LoadingForm shows its progress. Start returns when
    /// the work is done. The work runs on the calling thread, so the Invoke calls it makes to the
    /// main window cannot wait on a thread that waits on them.
    /// </summary>
    public class BackgroundLoading
    {
        public delegate void RunFunction();
        private RunFunction function;

        // Nested Starts share the window; the outermost one hides it.
        private static int running;

        public BackgroundLoading(RunFunction function)
        {
            this.function = function;
        }

        public void Start()
        {
            LoadingForm form = LoadingForm.GetLoadingForm;
            bool show = running++ == 0 && !form.InvokeRequired;
            if (show)
            {
                form.ShowLoading();
            }
            try
            {
                function();
            }
            finally
            {
                running--;
                if (show)
                {
                    form.Hide();
                }
            }
        }
    }
}
