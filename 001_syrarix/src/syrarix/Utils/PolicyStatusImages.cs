using SyraRix;

namespace SyraRix.Utils
{
	public class PolicyStatusImages
	{
		public static readonly PolicyStatusImages Red = new PolicyStatusImages(0, Resource.Drawable.status_red);
		public static readonly PolicyStatusImages Yellow = new PolicyStatusImages(1, Resource.Drawable.status_yellow);
		public static readonly PolicyStatusImages Green = new PolicyStatusImages(2, Resource.Drawable.status_green);
		public static readonly PolicyStatusImages Blue = new PolicyStatusImages(3, Resource.Drawable.status_blue);

		public int ResourceId { get; private set; }

		int _imageIndex;

		public int ImageIndex
		{
			get { return _imageIndex; }
		}

		private PolicyStatusImages(int imageIndex, int resourceId)
		{
			ResourceId = resourceId;
			_imageIndex = imageIndex;
		}

		/// <summary>
		/// Negative months give blue, 0 gives green, 1 gives yellow, and 2 or more gives red; the
		/// last branch is never reached. ImageIndex runs 0 to 3 from red to blue.
		/// </summary>
		public static PolicyStatusImages GetImageIndexByMonths(int months)
		{
			PolicyStatusImages images = null;

			if (months < 0)
			{
				images = PolicyStatusImages.Blue;
			}
			else if (months == 0)
			{
				images = PolicyStatusImages.Green;
			}
			else if (months >= 1)
			{
				if (months >= 2)
					images = PolicyStatusImages.Red;
				else
					images = PolicyStatusImages.Yellow;
			}
			else if (months >= 2)
			{
				images = PolicyStatusImages.Red;
			}

			return images;
		}
	}
}
