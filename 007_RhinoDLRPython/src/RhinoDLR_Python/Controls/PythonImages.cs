/*
 * Holds an ImageList of eleven icons read from this component's resource file, each given a
 * file-name key such as "module_icon.gif" so callers can pick an image by index or by key. Either
 * constructor builds the list; the container overload also registers the component so the
 * container disposes it.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace RhinoDLR_Python.Controls
{
    /// <summary>
    /// provides common images used in a Python IDE 
    /// </summary>
	public class PythonImages : System.ComponentModel.Component
	{
		private System.ComponentModel.IContainer components;
        /// <summary>
        /// Public so other controls can use it as their ImageList; it is created inside components
        /// and is therefore freed in Dispose.
        /// </summary>
        public System.Windows.Forms.ImageList m_images_icons;

		public PythonImages()
		{
			InitializeComponent();
		}

		public PythonImages(System.ComponentModel.IContainer container)
		{
			container.Add(this);
			InitializeComponent();
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PythonImages));
            this.m_images_icons = new System.Windows.Forms.ImageList(this.components);
            // 
            // m_images_icons
            // 
            for (int i = 0; i < 11; i++) this.m_images_icons.Images.Add((System.Drawing.Image)resources.GetObject("m_images_icons.Image" + i));
            this.m_images_icons.TransparentColor = System.Drawing.Color.Transparent;
            this.m_images_icons.Images.SetKeyName(0, "python_package.ico");
            this.m_images_icons.Images.SetKeyName(1, "assembly_icon.png");
            this.m_images_icons.Images.SetKeyName(2, "package_icon.gif");
            this.m_images_icons.Images.SetKeyName(3, "module_icon.gif");
            this.m_images_icons.Images.SetKeyName(4, "function_icon.gif");
            this.m_images_icons.Images.SetKeyName(5, "enum_icon.gif");
            this.m_images_icons.Images.SetKeyName(6, "unknown_icon.gif");
            this.m_images_icons.Images.SetKeyName(7, "info_icon.png");
            this.m_images_icons.Images.SetKeyName(8, "property.png");
            this.m_images_icons.Images.SetKeyName(9, "event.png");
            this.m_images_icons.Images.SetKeyName(10, "empty.png");

        }
        #endregion
	}
}
