/*
 * Pairs a raw string value with an optional ArgumentInfo descriptor; both properties stay settable
 * after construction.
 */
namespace Clap.Core.ObjectModel
{
    public class Argument
    {
        #region Constructors

        /// <summary>
        /// Chains to the two-argument constructor with a null Info, leaving the descriptor unset
        /// until assigned.
        /// </summary>
        public Argument(string value)
            : this(
                info: null,
                value: value)
        {
        }

        public Argument(ArgumentInfo info, string value)
        {
            this.Info = info;
            this.Value = value;
        }

        #endregion

        #region Public Properties

        public ArgumentInfo Info { get; set; }

        public string Value { get; set; }

        #endregion

    }
}
