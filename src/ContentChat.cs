/*
 * At Start, builds one button per canned chat line under this object, labelled through the
 * prefab's first child Text. Each click forwards that line's index to
 * chatController.onClickChatItem.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContentChat : MonoBehaviour
{

    public GameObject buttonItemChatPrefab;

    public ChatController chatController;

    // Use this for initialization
    void Start()
    {
        cloneChatContent();
    }

    // Update is called once per frame
    void Update()
    {
    }

    /**
   * load content chat
   * callback chat controller --> chat infomation user on panel
   * **/
    private void cloneChatContent()
    {
        int index = 0;
        foreach (string content in ChatConstantData.listContentChat)
        {
            GameObject buttonChat = Instantiate(buttonItemChatPrefab, transform);
            Text tx = buttonChat.transform.GetChild(0).GetComponent<Text>();
            tx.text = content;
      
            Button bt = buttonChat.GetComponent<Button>();
            // The index is copied per iteration so each lambda keeps its own value instead of the
            // counter's final value.
            int indexLocal = index;
            bt.onClick.AddListener(() => {
                chatController.onClickChatItem(indexLocal);
            });
            
            index++;
        }
    }
}
