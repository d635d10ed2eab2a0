/*
 * Test scene for dealing cards and caching a downloaded image. Start records the seat positions on
 * the z = 0 plane, creates an empty dealer anchor, and shows the device language. Pressing A asks
 * SamgongDistributeCard to animate dealing a fixed hand. onClickDownResource starts a coroutine
 * that downloads an image, saves it as a PNG under persistentDataPath if the download succeeded and
 * no copy exists yet, and then shows the saved file on gameObjectResoure's SpriteRenderer.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using samgong;
using UnityEngine;
using UnityEngine.UI;


namespace samgong
{
    public class TestController : MonoBehaviour
    {
        public GameObject CardUser;
        public PlayerController playerController;
        public DistributeCard distributeCard;
        public GameObject stackCardShanPrefab;
        public List<Transform> listSeat;
        public GameObject player;
        List<Vector3> listPosSeat;
        GameObject chipDealer;

        public GameObject gameObjectResoure;

        public Text textLanguage;

        // Start is called before the first frame update
        void Start()
        {
            listPosSeat = new List<Vector3>();
            foreach (Transform seat in listSeat)
            {
                Vector3 posSeat = seat.transform.position;
                // Flattening z keeps every seat on the same plane as the 2D sprites.
                posSeat.z = 0;
                listPosSeat.Add(posSeat);
            }

            // An empty GameObject used only as a position marker at (0, 3, 0).
            chipDealer = new GameObject();
            Vector3 posDealer = new Vector3(0, 3, 0);
            chipDealer.transform.position = posDealer;
            string language = GetLanguage();
            textLanguage.text = language;
        }

        /// <summary>
        /// Reads the default java.util.Locale through Unity's JNI bridge. This works only on
        /// Android. Anywhere else, or on any failure, the exception is caught and "en" is returned.
        /// </summary>
        public static string GetLanguage()
        {
            string result = "en";
            try
            {
                AndroidJavaClass cls_Locale = new AndroidJavaClass("java.util.Locale");
                AndroidJavaObject obj_Locale = cls_Locale.CallStatic<AndroidJavaObject>("getDefault");
                result = obj_Locale.Call<string>("getLanguage");
                return result;
            }
            catch (System.Exception)
            {
                return result;
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Plays a deal of three cards from vecStart to two target positions. The listIndexPos
            // entries 1 and 2 are passed together with the two positions, in the same order.
            if (Input.GetKeyDown(KeyCode.A))
            {
                List<int> cardEdge = new List<int>();
                cardEdge.Add(23);
                cardEdge.Add(12);
                cardEdge.Add(15);

                Vector3 vecStart = new Vector3(2.52f, -5.6f, 0);

                List<Vector3> listPosOther = new List<Vector3>();
                listPosOther.Add(new Vector3(-11.63f, -0.22f, 0));
                listPosOther.Add(new Vector3(11.63f, -0.22f, 0));
                List<int> listIndexPos = new List<int>();
                listIndexPos.Add(1);
                listIndexPos.Add(2);
                SamgongDistributeCard.Instance.animationDistributeCardNew(cardEdge, vecStart,listPosOther, listIndexPos);
            }

            if (Input.GetKeyDown(KeyCode.S))
            {
                List<int> cardEdge = new List<int>();
                cardEdge.Add(23);
                cardEdge.Add(12);
                cardEdge.Add(15);
                cardEdge.Add(25);
            }

            if (Input.GetKeyDown(KeyCode.D))
            {
                List<int> cardEdge = new List<int>();
                cardEdge.Add(23);
                cardEdge.Add(12);
                cardEdge.Add(15);
                cardEdge.Add(25);
                cardEdge.Add(16);
            }
        }

        public void onClickDownResource()
        {
            StartCoroutine(loadSaveImage());
        }


        /// <summary>
        /// The download happens on every call. Its texture is written only when it succeeded and no
        /// cached file exists, so an existing file is never replaced and is always what gets displayed.
        /// </summary>
        IEnumerator loadSaveImage()
        {
            string path = Application.persistentDataPath + "/abc.png";
            string url = "http://cdn.gamehost.example/base.png";
            WWW www = new WWW(url);
            // Yielding the WWW object suspends the coroutine until the download finishes.
            yield return www;
            if (!File.Exists(path) && string.IsNullOrEmpty(www.error))
            {
                Debug.Log("save");
                Texture2D texImage = www.texture;
                byte[] bytes = texImage.EncodeToPNG();
                File.WriteAllBytes(path, bytes);
            }

            if (File.Exists(path))
            {
                Debug.Log("load from file");
                byte[] data = File.ReadAllBytes(path);
                // LoadImage resizes the texture to the PNG's real size, so the size given here
                // does not limit the result.
                Texture2D texKhung = new Texture2D(465, 419);
                texKhung.LoadImage(data);
                SpriteRenderer spriteRenderer = gameObjectResoure.GetComponent<SpriteRenderer>();
                // The pivot is at the centre and the scale is 100 pixels per world unit, so the
                // sprite's world size follows the image size.
                Sprite sprite = Sprite.Create(texKhung, new Rect(0, 0, texKhung.width, texKhung.height),
                    new Vector2(0.5f, 0.5f), 100.0f);
                spriteRenderer.sprite = sprite;
            }
        }
    }
}
