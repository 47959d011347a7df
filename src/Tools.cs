/*
 * Small helpers for text, hashing and images: cutting a string at a word, making an uppercase hex
 * MD5 digest of UTF-8 text, and turning image bytes into a centred square texture or a sprite.
 */
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class Tools {

    /// <summary>
    /// Cuts text longer than maxLength at the last space before that length (or at the length when
    /// there is none) and adds suffix.
    /// </summary>
    public static string TruncateLongStringAtWord(string text, int maxLength, string suffix) {
        if (text == null || text.Length <= maxLength) {
            return text;
        }

        // LastIndexOf searches backward from index maxLength, so a space at that very index
        // counts. If no space is found, or it sits at 0, the text is cut hard at maxLength. For
        // "hello world foo" with 8 and "...", the space at 5 gives "hello...".
        int cut = text.LastIndexOf(' ', maxLength);
        if (cut <= 0) {
            cut = maxLength;
        }

        return text.Substring(0, cut).TrimEnd() + suffix;
    }

    public static string CalculateMD5Hash(string input) {
        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
        StringBuilder sb = new StringBuilder();
        foreach (byte b in hash) {
            // X2 writes each byte as two uppercase hex digits, so the 16-byte digest becomes 32
            // characters.
            sb.Append(b.ToString("X2"));
        }
        return sb.ToString();
    }

    /// <summary>
    /// The centred square of an image, scaled to size by size.
    /// </summary>
    public static Texture2D TextureToSquare(byte[] png, int size) {
        Texture2D source = new Texture2D(2, 2);
        source.LoadImage(png);

        // This is the side of the largest centred square. u0 and v0 are its corner and du and dv
        // its size, in UV units, for GetPixelBilinear.
        int side = System.Math.Max(1, System.Math.Min(source.width, source.height));
        float u0 = (source.width - side) / 2f / source.width;
        float v0 = (source.height - side) / 2f / source.height;
        float du = (float)side / source.width;
        float dv = (float)side / source.height;

        Texture2D square = new Texture2D(size, size);
        for (int y = 0; y < size; y++) {
            for (int x = 0; x < size; x++) {
                square.SetPixel(x, y, source.GetPixelBilinear(u0 + (x + 0.5f) / size * du, v0 + (y + 0.5f) / size * dv));
            }
        }
        square.Apply();
        return square;
    }

    public static Sprite CreateSprite(byte[] png, string name) {
        Texture2D tex = new Texture2D(2, 2);
        // Returns null when the bytes cannot be decoded as an image.
        if (!tex.LoadImage(png)) {
            return null;
        }

        Sprite sp = SpriteFromTexture.Create(tex);
        if (name != string.Empty) {
            sp.name = name;
        }
        return sp;
    }
}
