/*
 * The first time a scene starts, creates the persistent DATA object and the background audio
 * object, initializes DataHolder and links its audio player; on later Start calls DATA is found by
 * name and nothing is done.
 */
using UnityEngine;

public class DataHolderCreator : MonoBehaviour {
  public GameObject dataPrefab;
  public GameObject audioPrefab;

  void Start () {
    GameObject dataObj = GameObject.Find("DATA");
    
    if (dataObj == null)
    {
      dataObj = (GameObject)Instantiate(dataPrefab);
      
      dataObj.name = "DATA";
      
      DontDestroyOnLoad(dataObj);
      
      DataHolder dataCls = dataObj.GetComponent<DataHolder>();
      
      dataCls.init();

      GameObject audioObj = (GameObject)Instantiate(audioPrefab);

      audioObj.name = "BG_Audio";

      DontDestroyOnLoad(audioObj);

      BG_AudioPlayer audioPlayer = audioObj.GetComponent<BG_AudioPlayer>();

      dataCls.audioPlayer = audioPlayer;
    }
  }
}
