using UnityEngine;

/// <summary>
/// Shows the start countdown GUIText with a font size scaled to the screen, or hides the object
/// when no countdown is wanted.
/// </summary>
public class IRDSInitialCounter : MonoBehaviour {

    //-------------------------------------------------------------------------
    // Variables
    //-------------------------------------------------------------------------

    //GUIText font size, you could directly change the textfont size property, but applyModifications needs to be called to
    //make changes show in scene.
    public int fontSize;
    //Font color
    public Color fontColor;
    //Modificator keeps it always uniform regardless resolution
    private float scale;
    
    //Indicates if to do a countdown
    public bool doCountDown;

    //-------------------------------------------------------------------------
    // Functions
    //-------------------------------------------------------------------------
    private void Start()
    {
        //makes gui text visible
        if (doCountDown)
        {
            // Scale is the smaller screen side over 1000, so a font size of 40 on a 1920x1080
            // screen becomes floor(40*1.08) = 43.
            activateGUI();
            //calculate initial scale
            scale = Mathf.Min(((float)Screen.width) / 1000, ((float)Screen.height) / 1000);
            //apply font settings
            applyModifications();
        }
        else{
            // With no countdown this also deactivates the object in play mode.
            deactivateGUI();
        }
        
    }
    
    //apply modificatons
    public void applyModifications(){
       
        // A zero size only matters in edit mode, where it gives a scale of 0 and so a font size of
        // 0; in play mode the scale from Start is used.
        applyModifications(Vector2.zero);
    }
    
    //apply modifications sended by scene screen
    public void applyModifications(Vector2 sceneScreen){
        
        //check if we are running the game
        if (!Application.isPlaying){
            //calculate scale according do scene size
            scale = Mathf.Min(sceneScreen.x / 1000, sceneScreen.y / 1000);
        }else{
            //set font color
            guiText.material.color  = fontColor;
        }
        //set font size
        guiText.fontSize = Mathf.FloorToInt(fontSize * scale);
    }

    //enable guiText
    public void activateGUI()
    {
        guiText.enabled = true;
    }

    //disable guiText
    public void deactivateGUI()
    {
        guiText.enabled = false;
        //while playing also deactivate the gameobject, in edit mode keep it active
        if(!doCountDown && Application.isPlaying){
            // In edit mode the object is left active so it can still be edited.
            gameObject.SetActive(false);    
        }
        
    }
}
