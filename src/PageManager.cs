using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the level-select grid: three pages of 3 rows by 4 buttons, for levels 1-12, 13-24 and
/// 25-36.
/// </summary>
public class PageManager : MonoBehaviour
{
    [SerializeField] private GameObject levelButton_prefab_unlocked, levelButton_prefab_locked;
    [SerializeField] private GameObject MoonPage, MarsPage, SpaceStationPage;
    int buttonCount;
    [SerializeField] private Sprite[] numberSprites;
    [SerializeField] private Sprite starFilled, starEmpty;

    [Header("Available coins text references")]
    [SerializeField] private Text AvailableMoon;
    [SerializeField] private Text AvailableMars;
    [SerializeField] private Text AvailableSpaceStation;
    
    [Header("coins collected in section text references")]
    [SerializeField] private Text MoonCoins;
    [SerializeField] private Text MarsCoins;
    [SerializeField] private Text SpaceStationCoins;



    private APImanager aPImanager;
    private void Start() {
        aPImanager = GameObject.Find("APIManager").GetComponent<APImanager>();
    }

    /// <summary>
    /// Buttons are rebuilt on each enable and destroyed on disable so they match the current
    /// cleared state.
    /// </summary>
    private void OnEnable() {
        SetButtons();
        SetAvailableCoins();
        SetCoinsCollectedInsection();
    }

    private void OnDisable() {
        DeleteAllButtons();
    }
    /// <summary>
    /// buttonCount runs on across all three pages, so the Mars page starts at 13 and the space
    /// station at 25.
    /// </summary>
    public void SetButtons()
    {
        buttonCount = 1;
        for (int i = 0; i < 3; i++)
        {
            // get the row game object
            GameObject rowGameObj = MoonPage.transform.GetChild(i).gameObject;
            
            for (int j = 0; j < 4; j++)
            {
                GameObject temp;
                // Levels up to cleared count + 1 are unlocked. With 5 cleared, levels 1-6 are
                // playable. This assumes the cleared list has no duplicates or gaps.
                if (buttonCount <= GameValues.state.levelsCleard.Count + 1){
                    // create a level button that is unlocked
                    
                    int tmpCount = buttonCount;

                    temp = Instantiate(levelButton_prefab_unlocked, rowGameObj.transform);



                    // determine if the level is cleared or not. If it is cleared then get the stars it was cleared with
                    // the level number is the count i am keeping track of
                    if (GameValues.state.levelsCleard.Exists(x=>x.level == tmpCount)){
                        
                        // number of stars the level is cleared with
                        int starCount = GameValues.state.levelsCleard.Find(x=>x.level == tmpCount).stars;

                        // the gameObject that holds the images for the stars
                        GameObject starPanel = temp.transform.GetChild(0).gameObject;

                        // The panel must have three star images; a star count above 3 shows three
                        // filled stars, and zero or less shows all empty.
                        for (int k = 0; k < 3; k ++){
                            if (k < starCount){
                                // set the images to be filled
                                starPanel.transform.GetChild(k).GetComponent<Image>().sprite = starFilled;
                            }else{
                                // set the image to be empty
                                starPanel.transform.GetChild(k).GetComponent<Image>().sprite = starEmpty;
                            }
                        }
                    }

                    // set the level number
                    
                    // level number with one digit
                    if (buttonCount.ToString().Length == 1){
                        // The digit sprites are indexed 0-9; a one-digit level hides the second
                        // digit image.
                        temp.transform.GetChild(1).transform.GetChild(0).GetComponent<Image>().sprite = numberSprites[int.Parse(buttonCount.ToString()[0].ToString())];
                        temp.transform.GetChild(1).transform.GetChild(1).gameObject.SetActive(false);
                    }else{ // level number that is 10 or more
                        // This handles two digits only, e.g. 27 gives the sprites for 2 and 7;
                        // levels stop at 36.
                        temp.transform.GetChild(1).transform.GetChild(0).GetComponent<Image>().sprite = numberSprites[int.Parse(buttonCount.ToString()[0].ToString())];
                        temp.transform.GetChild(1).transform.GetChild(1).GetComponent<Image>().sprite = numberSprites[int.Parse(buttonCount.ToString()[1].ToString())];
                        temp.transform.GetChild(1).transform.GetChild(1).gameObject.SetActive(true);
                    }

                    // add onclick event listener
                    temp.GetComponent<Button>().onClick.AddListener(() => aPImanager.LoadLevel(tmpCount));
                    
                }else{
                    // create a locked level button
                    temp = Instantiate(levelButton_prefab_locked, rowGameObj.transform);
                    // Locked buttons get no listener and are made non-interactable.
                    temp.GetComponent<Button>().interactable = false;
                }
                buttonCount ++;
            }
        }





        for (int i = 0; i < 3; i++) //for mars page
        {
            // get the row game object
            GameObject rowGameObj = MarsPage.transform.GetChild(i).gameObject;
            
            for (int j = 0; j < 4; j++)
            {
                GameObject temp;
                if (buttonCount <= GameValues.state.levelsCleard.Count + 1){
                    // create a level button that is unlocked
                    
                    int tmpCount = buttonCount;

                    temp = Instantiate(levelButton_prefab_unlocked, rowGameObj.transform);



                    // determine if the level is cleared or not. If it is cleared then get the stars it was cleared with
                    // the level number is the count i am keeping track of
                    if (GameValues.state.levelsCleard.Exists(x=>x.level == tmpCount)){
                        
                        // number of stars the level is cleared with
                        int starCount = GameValues.state.levelsCleard.Find(x=>x.level == tmpCount).stars;

                        // the gameObject that holds the images for the stars
                        GameObject starPanel = temp.transform.GetChild(0).gameObject;

                        for (int k = 0; k < 3; k ++){
                            if (k < starCount){
                                // set the images to be filled
                                starPanel.transform.GetChild(k).GetComponent<Image>().sprite = starFilled;
                            }else{
                                // set the image to be empty
                                starPanel.transform.GetChild(k).GetComponent<Image>().sprite = starEmpty;
                            }
                        }
                    }

                    // set the level number
                    
                    // level number with one digit
                    if (buttonCount.ToString().Length == 1){
                        temp.transform.GetChild(1).transform.GetChild(0).GetComponent<Image>().sprite = numberSprites[int.Parse(buttonCount.ToString()[0].ToString())];
                        temp.transform.GetChild(1).transform.GetChild(1).gameObject.SetActive(false);
                    }else{ // level number that is 10 or more
                        temp.transform.GetChild(1).transform.GetChild(0).GetComponent<Image>().sprite = numberSprites[int.Parse(buttonCount.ToString()[0].ToString())];
                        temp.transform.GetChild(1).transform.GetChild(1).GetComponent<Image>().sprite = numberSprites[int.Parse(buttonCount.ToString()[1].ToString())];
                        temp.transform.GetChild(1).transform.GetChild(1).gameObject.SetActive(true);
                    }

                    // add onclick event listener
                    temp.GetComponent<Button>().onClick.AddListener(() => aPImanager.LoadLevel(tmpCount));
                    
                }else{
                    // create a locked level button
                    temp = Instantiate(levelButton_prefab_locked, rowGameObj.transform);
                    temp.GetComponent<Button>().interactable = false;
                }
                buttonCount ++;
            }
        }


        for (int i = 0; i < 3; i++) //For spaceStation page
        {
            // get the row game object
            GameObject rowGameObj = SpaceStationPage.transform.GetChild(i).gameObject;
            
            for (int j = 0; j < 4; j++)
            {
                GameObject temp;
                if (buttonCount <= GameValues.state.levelsCleard.Count + 1){
                    // create a level button that is unlocked
                    
                    int tmpCount = buttonCount;

                    temp = Instantiate(levelButton_prefab_unlocked, rowGameObj.transform);



                    // determine if the level is cleared or not. If it is cleared then get the stars it was cleared with
                    // the level number is the count i am keeping track of
                    if (GameValues.state.levelsCleard.Exists(x=>x.level == tmpCount)){
                        
                        // number of stars the level is cleared with
                        int starCount = GameValues.state.levelsCleard.Find(x=>x.level == tmpCount).stars;

                        // the gameObject that holds the images for the stars
                        GameObject starPanel = temp.transform.GetChild(0).gameObject;

                        for (int k = 0; k < 3; k ++){
                            if (k < starCount){
                                // set the images to be filled
                                starPanel.transform.GetChild(k).GetComponent<Image>().sprite = starFilled;
                            }else{
                                // set the image to be empty
                                starPanel.transform.GetChild(k).GetComponent<Image>().sprite = starEmpty;
                            }
                        }
                    }

                    // set the level number
                    
                    // level number with one digit
                    if (buttonCount.ToString().Length == 1){
                        temp.transform.GetChild(1).transform.GetChild(0).GetComponent<Image>().sprite = numberSprites[int.Parse(buttonCount.ToString()[0].ToString())];
                        temp.transform.GetChild(1).transform.GetChild(1).gameObject.SetActive(false);
                    }else{ // level number that is 10 or more
                        temp.transform.GetChild(1).transform.GetChild(0).GetComponent<Image>().sprite = numberSprites[int.Parse(buttonCount.ToString()[0].ToString())];
                        temp.transform.GetChild(1).transform.GetChild(1).GetComponent<Image>().sprite = numberSprites[int.Parse(buttonCount.ToString()[1].ToString())];
                        temp.transform.GetChild(1).transform.GetChild(1).gameObject.SetActive(true);
                    }

                    // add onclick event listener
                    temp.GetComponent<Button>().onClick.AddListener(() => aPImanager.LoadLevel(tmpCount));
                    
                }else{
                    // create a locked level button
                    temp = Instantiate(levelButton_prefab_locked, rowGameObj.transform);
                    temp.GetComponent<Button>().interactable = false;
                }
                buttonCount ++;
            }
        }
    }

    /// <summary>
    /// Assumes each row still holds exactly 4 buttons; Destroy is deferred to the end of the frame,
    /// so the child indices stay valid during the loop.
    /// </summary>
    private void DeleteAllButtons(){

        // for moon level
        for (int i = 0; i < 3; i++)
        {
            // get the row game object
            GameObject rowGameObj = MoonPage.transform.GetChild(i).gameObject;

            for (int j = 0; j < 4; j++)
            {
                Destroy(rowGameObj.transform.GetChild(j).gameObject);
            }
        }

        // for mars level
        for (int i = 0; i < 3; i++)
        {
            // get the row game object
            GameObject rowGameObj = MarsPage.transform.GetChild(i).gameObject;

            for (int j = 0; j < 4; j++)
            {
                Destroy(rowGameObj.transform.GetChild(j).gameObject);
            }
        }

        // for space station
        for (int i = 0; i < 3; i++)
        {
            // get the row game object
            GameObject rowGameObj = SpaceStationPage.transform.GetChild(i).gameObject;

            for (int j = 0; j < 4; j++)
            {
                Destroy(rowGameObj.transform.GetChild(j).gameObject);
            }
        }
    }

    void SetAvailableCoins(){
        AvailableMoon.text = CalculateAvailableCoins("moon").ToString();

        AvailableMars.text = CalculateAvailableCoins("mars").ToString();

        AvailableSpaceStation.text = CalculateAvailableCoins("spaceStation").ToString();
    }

    /// <summary>
    /// Counts collected coin records per section by matching the section string exactly.
    /// </summary>
    void SetCoinsCollectedInsection(){
        MoonCoins.text = GameValues.state.coinsColected.FindAll(x=>x.section == "moon").Count.ToString();

        MarsCoins.text = GameValues.state.coinsColected.FindAll(x=>x.section == "mars").Count.ToString();

        SpaceStationCoins.text = GameValues.state.coinsColected.FindAll(x=>x.section == "spaceStation").Count.ToString();
    }

    /// <summary>
    /// Sums obstaclePerLevel over the section's 12 levels (indices 0-11, 12-23, 24-35), so the
    /// array needs at least 36 entries; an unknown section gives 0.
    /// </summary>
    int CalculateAvailableCoins(string section){
        int coins = 0;
        if (section == "moon"){
            for (int i = 0; i < 12; i++){
                coins += GameValues.obstaclePerLevel[i];
            }
        }
        else if (section == "mars"){
            for (int i = 12; i < 24; i++){
                coins += GameValues.obstaclePerLevel[i];
            }
        }
        else if (section == "spaceStation"){
            for (int i = 24; i < 36; i++){
                coins += GameValues.obstaclePerLevel[i];
            }
        }
        return coins;
    }
    
}
