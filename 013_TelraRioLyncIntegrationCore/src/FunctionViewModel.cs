using System;
using System.Windows;

namespace TelraRio.LyncIntegration.Core
{
    public abstract class FunctionViewModel : BaseViewModel
    {
        bool _isSelected;

        Uri _imageSource;

        /// <summary>
        /// This calls the abstract NormalImageSource from the base constructor, before the subclass
        /// constructor body runs. That getter must not depend on fields set there.
        /// </summary>
        public FunctionViewModel()
        {
            this.IsSelected = false;
        }
        

        protected abstract Uri NormalImageSource { get; }

        protected abstract Uri ActiveImageSource { get; }

        public abstract string Name { get; }

        public abstract string Tooltip { get; }

        public abstract string GetContentLocation(string currentContactId);

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }

            // The image always follows selection: ActiveImageSource when selected,
            // NormalImageSource otherwise. Both notifications fire even when the value is
            // unchanged.
            set
            {
                _isSelected = value;
                if (value)
                {
                    this.ImageSource = this.ActiveImageSource;
                }
                else
                {
                    this.ImageSource = this.NormalImageSource;
                }
                this.OnPropertyChanged("IsSelected");
            }
        }

        public Uri ImageSource
        {
            get
            {
                return this._imageSource;
            }

            set
            {
                _imageSource = value;
                this.OnPropertyChanged("ImageSource");
            }
        }
    }
}
