/*
 * Refreshes the PNG images of variants 1 and 2. For each variant, it clears the PNGs in a
 * destination folder (created if needed) and copies in the PNGs of the matching source folder.
 */
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Elrizo.Utils
{
    public class EditorUtil
    {
        public static void UpdateImagesWithVariant(string sourceImageParentFolder, string sourceVariantFolderFormat, string imageSaveFolderFormat, string imageSaveFolderId) {
          int[] variantIds = new int[] { 1, 2 };
          string baseDir = null;
          foreach (int variantId in variantIds) {
            // Both formats take the variant id as {0}, and imageSaveFolderFormat also gets
            // imageSaveFolderId as {1}. So Images/{0}/{1} with id Hero writes to Images/1/Hero,
            // then Images/2/Hero.
            string sourceImageFolder = Path.Combine(sourceImageParentFolder, string.Format(sourceVariantFolderFormat, variantId));
            string imagesDirectory = string.Format(imageSaveFolderFormat, variantId, imageSaveFolderId);

            Debug.LogFormat("Saving images from {0} into {1}", sourceImageFolder, imagesDirectory);

            Directory.CreateDirectory(imagesDirectory);
            if (baseDir == null) {
              baseDir = imagesDirectory;
            }

            // Deleting first removes stale images and keeps File.Copy, which does not overwrite,
            // from failing on names already present.
            string[] existingImages = Directory.GetFiles(imagesDirectory, "*.png");

            foreach (string existingImage in existingImages) {
              File.Delete(existingImage);
            }

            Debug.LogFormat("Deleting images from {0} - {1}", imagesDirectory, existingImages.Length);

            string[] partImages = Directory.GetFiles(sourceImageFolder, "*.png");
            foreach (string partImage in partImages) {
              string fileName = Path.GetFileName(partImage);
              string targetFile = Path.Combine(imagesDirectory, fileName);
              File.Copy(partImage, targetFile);
            }
            Debug.LogFormat("Copying images from {0} - {1}", sourceImageFolder, partImages.Length);
          }


        }
    }
}
